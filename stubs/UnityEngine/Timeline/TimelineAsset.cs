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
				foreach (TrackAsset track in m_Tracks)
				{
					foreach (TimelineClip clip in track.m_Clips)
					{
						end = Math.Max(end, clip.end);
					}
				}
				return end;
			}
		}

		public T CreateTrack<T>(string name) where T : TrackAsset
		{
			T track = (T)ScriptableObject.CreateInstance(typeof(T));
			track.name = name;
			m_Tracks.Add(track);
			return track;
		}

		public IEnumerable<TrackAsset> GetRootTracks()
		{
			return m_Tracks;
		}

		// Each track is an output, named by the track's name.
		public override IEnumerable<PlayableBinding> outputs
		{
			get
			{
				foreach (TrackAsset track in m_Tracks)
				{
					yield return new PlayableBinding(track.name, track);
				}
			}
		}
	}
}
