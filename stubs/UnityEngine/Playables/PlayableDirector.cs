// Stand-in of the Unity engine (UnityEngine.Playables): PlayableDirector, which plays a TimelineAsset frame by frame.
// - Play() starts from `time` (from 0 when time is at the end) and builds the graph: each output track's
//   CreateTrackMixer(graph, gameObject, clipCount). Then each frame (Update) time grows by Time.deltaTime times the speed
//   of playableGraph.GetRootPlayable(0); the first frame after Play or after setting `time` evaluates without advancing.
// - A clip is active while start <= time < end (clips ending at the timeline's end stay active there). When a clip becomes
//   active its asset's CreatePlayable(graph, gameObject) runs (once per graph) and its behaviour gets OnBehaviourPlay;
//   every frame it is active, ProcessFrame with the track's binding as playerData; OnBehaviourPause when it stops being
//   active, when the director stops or the graph is rebuilt. A clip passed over within one frame gets all three calls.
//   Track mixers get OnBehaviourPlay when playing starts, ProcessFrame every frame, OnBehaviourPause when it ends.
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
	public enum PlayState
	{
		Paused = 0,
		Playing = 1
	}

	public enum DirectorWrapMode
	{
		Hold = 0,
		None = 2
	}

	public class PlayableDirector : Behaviour, IExposedPropertyTable
	{
		[Serializable]
		private class Binding
		{
			public Object key;
			public Object value;
		}

		[Serializable]
		private class Reference
		{
			public PropertyName id;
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
		[SerializeField]
		private List<Reference> m_ExposedReferences = new List<Reference>();

		[NonSerialized]
		private double currentTime;
		[NonSerialized]
		private PlayState playState = PlayState.Paused;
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

		public PlayState state { get { return playState; } }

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
			if (m_PlayableAsset == null || playState == PlayState.Playing)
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
			playState = PlayState.Playing;
			holdFrame = true;
			GraphData graph = graphData;
			foreach (KeyValuePair<TrackAsset, Playable> mixer in mixers.ToArray())
			{
				IPlayableBehaviour behaviour = BehaviourOf(mixer.Value);
				if (behaviour != null && graphData == graph)
				{
					behaviour.OnBehaviourPlay(mixer.Value, Frame());
				}
			}
		}

		public void Stop()
		{
			if (graphData == null)
			{
				return;
			}
			bool wasPlaying = playState == PlayState.Playing;
			currentTime = 0;
			DropGraph();
			if (wasPlaying && stopped != null)
			{
				stopped(this);
			}
		}

		public void RebuildGraph()
		{
			bool wasPlaying = playState == PlayState.Playing;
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

		public Object GetGenericBinding(Object key)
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

		public void SetReferenceValue(PropertyName id, Object value)
		{
			foreach (Reference reference in m_ExposedReferences)
			{
				if (reference.id == id)
				{
					reference.value = value;
					return;
				}
			}
			m_ExposedReferences.Add(new Reference { id = id, value = value });
		}

		public Object GetReferenceValue(PropertyName id, out bool idValid)
		{
			foreach (Reference reference in m_ExposedReferences)
			{
				if (reference.id == id)
				{
					idValid = true;
					return reference.value;
				}
			}
			idValid = false;
			return null;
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
			if (playState != PlayState.Playing)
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
			if (m_WrapMode == DirectorWrapMode.None && graphData == graph && playState == PlayState.Playing)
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
			KeyValuePair<TrackAsset, Playable>[] oldMixers = mixers.ToArray();
			bool wasPlaying = playState == PlayState.Playing;
			graphData = null;
			playState = PlayState.Paused;
			clipPlayables.Clear();
			playingClips.Clear();
			mixers.Clear();
			graph.valid = false;
			foreach (TimelineClip clip in clips)
			{
				Playable playable = playables[clip];
				IPlayableBehaviour behaviour = BehaviourOf(playable);
				if (behaviour != null)
				{
					behaviour.OnBehaviourPause(playable, Frame());
				}
			}
			if (wasPlaying)
			{
				foreach (KeyValuePair<TrackAsset, Playable> mixer in oldMixers)
				{
					IPlayableBehaviour behaviour = BehaviourOf(mixer.Value);
					if (behaviour != null)
					{
						behaviour.OnBehaviourPause(mixer.Value, Frame());
					}
				}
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
					Pause(clip);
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
							Pause(clip);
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
			Playable playable;
			if (!clipPlayables.TryGetValue(clip, out playable))
			{
				IPlayableAsset asset = clip.asset as IPlayableAsset;
				playable = asset != null ? asset.CreatePlayable(new PlayableGraph(graphData), gameObject) : Playable.Null;
				clipPlayables[clip] = playable;
			}
			IPlayableBehaviour behaviour = BehaviourOf(playable);
			if (behaviour != null)
			{
				behaviour.OnBehaviourPlay(playable, Frame());
			}
		}

		private void Pause(TimelineClip clip)
		{
			Playable playable = clipPlayables[clip];
			IPlayableBehaviour behaviour = BehaviourOf(playable);
			if (behaviour != null)
			{
				behaviour.OnBehaviourPause(playable, Frame());
			}
		}

		private void Process(Playable playable, TrackAsset track)
		{
			IPlayableBehaviour behaviour = BehaviourOf(playable);
			if (behaviour != null)
			{
				behaviour.ProcessFrame(playable, Frame(), GetGenericBinding(track));
			}
		}

		private IEnumerable<TrackAsset> OutputTracks()
		{
			TimelineAsset timeline = m_PlayableAsset as TimelineAsset;
			return timeline != null ? timeline.GetOutputTracks() : new TrackAsset[0];
		}

		private static IPlayableBehaviour BehaviourOf(Playable playable)
		{
			return playable.node != null ? playable.node.behaviour : null;
		}

		private static FrameData Frame()
		{
			return new FrameData { deltaTime = Time.deltaTime, weight = 1f };
		}
	}
}
