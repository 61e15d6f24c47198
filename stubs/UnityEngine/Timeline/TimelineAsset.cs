// Stand-in of the Unity engine (UnityEngine.Timeline): TimelineAsset, tracks built in code (CreateTrack) or loaded from Resources JSON.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public class TimelineAsset : PlayableAsset
	{
		public enum DurationMode
		{
			BasedOnClips,
			FixedLength
		}

		[SerializeField]
		private List<TrackAsset> m_Tracks = new List<TrackAsset>();
		[SerializeField]
		private DurationMode m_DurationMode = DurationMode.BasedOnClips;
		[SerializeField]
		private double m_FixedDuration;

		public DurationMode durationMode
		{
			get { return m_DurationMode; }
			set { m_DurationMode = value; }
		}

		public double fixedDuration
		{
			get { return m_FixedDuration; }
			set { m_FixedDuration = value; }
		}

		// The end of the last clip, or the fixed duration.
		public override double duration
		{
			get
			{
				if (m_DurationMode == DurationMode.FixedLength)
				{
					return m_FixedDuration;
				}
				double end = 0;
				foreach (TrackAsset track in GetOutputTracks())
				{
					foreach (TimelineClip clip in track.m_Clips)
					{
						end = Math.Max(end, clip.end);
					}
				}
				return end;
			}
		}

		public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset
		{
			T track = (T)ScriptableObject.CreateInstance(typeof(T));
			track.name = name;
			if (parent != null)
			{
				parent.AddChild(track);
			}
			else
			{
				m_Tracks.Add(track);
			}
			return track;
		}

		public T CreateTrack<T>(string name) where T : TrackAsset
		{
			return CreateTrack<T>(null, name);
		}

		public IEnumerable<TrackAsset> GetRootTracks()
		{
			return m_Tracks;
		}

		// Every track with an output (group tracks left out), parents before their children.
		public IEnumerable<TrackAsset> GetOutputTracks()
		{
			List<TrackAsset> found = new List<TrackAsset>();
			foreach (TrackAsset track in m_Tracks)
			{
				AddOutputs(track, found);
			}
			return found;
		}

		private static void AddOutputs(TrackAsset track, List<TrackAsset> found)
		{
			if (!(track is GroupTrack))
			{
				found.Add(track);
			}
			foreach (TrackAsset child in track.GetChildTracks())
			{
				AddOutputs(child, found);
			}
		}

		public override IEnumerable<PlayableBinding> outputs
		{
			get
			{
				foreach (TrackAsset track in GetOutputTracks())
				{
					foreach (PlayableBinding binding in track.outputs)
					{
						yield return binding;
					}
				}
			}
		}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			return Playable.Create(graph);
		}
	}
}
