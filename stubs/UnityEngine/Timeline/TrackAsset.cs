// Stand-in of the Unity engine (UnityEngine.Timeline): TrackAsset, the base of every track; its clips are played by PlayableDirector.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public abstract class TrackAsset : PlayableAsset
	{
		[SerializeField]
		protected internal List<TimelineClip> m_Clips = new List<TimelineClip>();

		public IEnumerable<TimelineClip> GetClips()
		{
			return m_Clips;
		}

		// A clip of the track's [TrackClipType], placed after the last clip, 5 s long (Unity's default).
		public TimelineClip CreateDefaultClip()
		{
			object[] types = GetType().GetCustomAttributes(typeof(TrackClipTypeAttribute), true);
			Type type = ((TrackClipTypeAttribute)types[0]).inspectedType;
			return AddClip(ScriptableObject.CreateInstance(type));
		}

		public TimelineClip CreateClip<T>() where T : PlayableAsset
		{
			return AddClip(ScriptableObject.CreateInstance(typeof(T)));
		}

		private TimelineClip AddClip(Object asset)
		{
			double start = 0;
			foreach (TimelineClip c in m_Clips)
			{
				start = Math.Max(start, c.end);
			}
			TimelineClip clip = new TimelineClip();
			clip.asset = asset;
			clip.start = start;
			clip.duration = 5;
			clip.displayName = asset.GetType().Name;
			m_Clips.Add(clip);
			return clip;
		}

		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return Playable.Create(graph);
		}
	}

	[TrackBindingType(typeof(Animator))]
	public class AnimationTrack : TrackAsset
	{
	}
}
