// Stand-in of the Unity engine (UnityEngine.Playables): PlayableDirector, which plays a TimelineAsset frame by frame.
// - Play() starts from `time` (from 0 when time is at the end) and builds the graph: each output track's
//   CreateTrackMixer(graph, gameObject, clipCount). Then each frame (Update) time grows by Time.deltaTime times the speed
//   of playableGraph.GetRootPlayable(0); the first frame after Play or after setting `time` evaluates without advancing.
// - A clip is active while start <= time < end (clips ending at the timeline's end stay active there). When a clip becomes
//   active its asset's CreatePlayable(graph, gameObject) runs (once per graph); every frame it is active, its behaviour
//   gets ProcessFrame with the track's binding as playerData; OnBehaviourPause when it stops being active, when the
//   director stops or the graph is rebuilt. A clip passed over within one frame gets both calls. Track mixers get
//   ProcessFrame every frame.
// - At the end (time >= duration): time stays at duration; with DirectorWrapMode.None (the stand-in's default) the
//   director stops: behaviours are paused, the graph is dropped, state becomes Paused and `stopped` is raised. With Hold it
//   keeps playing at the end.
// - Stop(): if a graph exists, pauses the behaviours, drops the graph, resets time to 0, and raises `stopped` if it was playing.
// - playOnAwake (default true, as in Unity) plays whenever the component becomes enabled; disabling it stops it.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
	public enum DirectorWrapMode
	{
		Hold = 0,
		None = 2
	}

	public class PlayableDirector : Behaviour
	{
		[Serializable]
		private class Binding
		{
			public Object key;
			public Object value;
		}

		[SerializeField]
		private PlayableAsset m_PlayableAsset;
		[SerializeField]
		private bool m_PlayOnAwake = true;
		[SerializeField]
		private DirectorWrapMode m_WrapMode = DirectorWrapMode.None;
		[SerializeField]
		private List<Binding> m_SceneBindings = new List<Binding>();

		[NonSerialized]
		private double currentTime;
		[NonSerialized]
		private bool playing;
		[NonSerialized]
		private GraphData graphData;
		[NonSerialized]
		private bool holdFrame;
		[NonSerialized]
		private Dictionary<TimelineClip, Playable> clipPlayables = new Dictionary<TimelineClip, Playable>();
		[NonSerialized]
		private List<TimelineClip> playingClips = new List<TimelineClip>();
		[NonSerialized]
		private List<KeyValuePair<TrackAsset, Playable>> mixers = new List<KeyValuePair<TrackAsset, Playable>>();

		public event Action<PlayableDirector> stopped;

		public PlayableAsset playableAsset
		{
			get { return m_PlayableAsset; }
			set { m_PlayableAsset = value; }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public DirectorWrapMode extrapolationMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		public double duration { get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0; } }

		public PlayableGraph playableGraph { get { return new PlayableGraph(graphData); } }

		public double time
		{
			get { return currentTime; }
			set
			{
				currentTime = value;
				holdFrame = true;
			}
		}

		public void Play()
		{
			if (m_PlayableAsset == null || playing)
			{
				return;
			}
			if (currentTime >= duration)
			{
				currentTime = 0;
			}
			if (graphData == null)
			{
				BuildGraph();
			}
			playing = true;
			holdFrame = true;
		}

		public void Stop()
		{
			if (graphData == null)
			{
				return;
			}
			bool wasPlaying = playing;
			currentTime = 0;
			DropGraph();
			if (wasPlaying && stopped != null)
			{
				stopped(this);
			}
		}

		public void RebuildGraph()
		{
			bool wasPlaying = playing;
			if (graphData != null)
			{
				DropGraph();
			}
			BuildGraph();
			if (wasPlaying)
			{
				Play();
			}
		}

		public void SetGenericBinding(Object key, Object value)
		{
			foreach (Binding binding in m_SceneBindings)
			{
				if (ReferenceEquals(binding.key, key))
				{
					binding.value = value;
					return;
				}
			}
			m_SceneBindings.Add(new Binding { key = key, value = value });
		}

		private Object GetGenericBinding(Object key)
		{
			foreach (Binding binding in m_SceneBindings)
			{
				if (ReferenceEquals(binding.key, key))
				{
					return binding.value;
				}
			}
			return null;
		}

		// No clip of the stand-in resolves exposed references (see ExposedReference).
		public void SetReferenceValue(PropertyName id, Object value)
		{
		}

		private void OnEnable()
		{
			if (m_PlayOnAwake)
			{
				Play();
			}
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			if (!playing)
			{
				return;
			}
			double from = currentTime;
			if (holdFrame)
			{
				holdFrame = false;
			}
			else
			{
				currentTime += Time.deltaTime * graphData.root.speed;
			}
			double end = duration;
			if (currentTime < end)
			{
				Evaluate(from, currentTime);
				return;
			}
			currentTime = end;
			GraphData graph = graphData;
			Evaluate(from, end);
			if (m_WrapMode == DirectorWrapMode.None && graphData == graph && playing)
			{
				DropGraph();
				if (stopped != null)
				{
					stopped(this);
				}
			}
		}

		// Whether a clip is active at the director's time (used by the built-in track mixers too).
		internal bool IsActive(TimelineClip clip)
		{
			return IsActive(clip, currentTime, duration);
		}

		private static bool IsActive(TimelineClip clip, double t, double end)
		{
			return clip.start <= t && (t < clip.end || (t >= end && clip.end >= end));
		}

		private void BuildGraph()
		{
			graphData = new GraphData(this);
			clipPlayables.Clear();
			playingClips.Clear();
			mixers.Clear();
			PlayableGraph graph = new PlayableGraph(graphData);
			foreach (TrackAsset track in OutputTracks())
			{
				mixers.Add(new KeyValuePair<TrackAsset, Playable>(track, track.CreateTrackMixer(graph, gameObject, track.m_Clips.Count)));
			}
		}

		// Pauses what plays and forgets the graph; fields are cleared first so callbacks may start or stop it again.
		private void DropGraph()
		{
			GraphData graph = graphData;
			TimelineClip[] clips = playingClips.ToArray();
			Dictionary<TimelineClip, Playable> playables = new Dictionary<TimelineClip, Playable>(clipPlayables);
			graphData = null;
			playing = false;
			clipPlayables.Clear();
			playingClips.Clear();
			mixers.Clear();
			graph.valid = false;
			foreach (TimelineClip clip in clips)
			{
				Pause(playables[clip]);
			}
		}

		private void Evaluate(double from, double to)
		{
			GraphData graph = graphData;
			double end = duration;
			foreach (TimelineClip clip in playingClips.ToArray())
			{
				if (!IsActive(clip, to, end))
				{
					playingClips.Remove(clip);
					Pause(clipPlayables[clip]);
					if (graphData != graph)
					{
						return;
					}
				}
			}
			foreach (KeyValuePair<TrackAsset, Playable> mixer in mixers.ToArray())
			{
				TrackAsset track = mixer.Key;
				foreach (TimelineClip clip in track.m_Clips.ToArray())
				{
					bool active = IsActive(clip, to, end);
					bool passed = !active && clip.start >= from && clip.start < to && clip.end <= to && !IsActive(clip, from, end);
					if (active || passed)
					{
						if (!playingClips.Contains(clip))
						{
							if (active)
							{
								playingClips.Add(clip);
							}
							PlayClip(clip);
						}
						if (graphData != graph)
						{
							return;
						}
						Process(clipPlayables[clip], track);
						if (passed && graphData == graph)
						{
							Pause(clipPlayables[clip]);
						}
						if (graphData != graph)
						{
							return;
						}
					}
				}
				Process(mixer.Value, track);
				if (graphData != graph)
				{
					return;
				}
			}
		}

		private void PlayClip(TimelineClip clip)
		{
			if (!clipPlayables.ContainsKey(clip))
			{
				PlayableAsset asset = clip.asset as PlayableAsset;
				clipPlayables[clip] = asset != null ? asset.CreatePlayable(new PlayableGraph(graphData), gameObject) : Playable.Null;
			}
		}

		private static void Pause(Playable playable)
		{
			PlayableBehaviour behaviour = BehaviourOf(playable);
			if (behaviour != null)
			{
				behaviour.OnBehaviourPause(playable, new FrameData());
			}
		}

		private void Process(Playable playable, TrackAsset track)
		{
			PlayableBehaviour behaviour = BehaviourOf(playable);
			if (behaviour != null)
			{
				behaviour.ProcessFrame(playable, new FrameData(), GetGenericBinding(track));
			}
		}

		private IEnumerable<TrackAsset> OutputTracks()
		{
			TimelineAsset timeline = m_PlayableAsset as TimelineAsset;
			return timeline != null ? timeline.GetRootTracks() : new TrackAsset[0];
		}

		private static PlayableBehaviour BehaviourOf(Playable playable)
		{
			return playable.node != null ? playable.node.behaviour : null;
		}
	}
}
