// Stand-in of the Unity engine (UnityEngine.Playables): PlayableGraph, Playable, ScriptPlayable<T>, PlayableExtensions.
// A graph is plain bookkeeping of a PlayableDirector: its root playable's speed scales the director's time.
using System.Reflection;

namespace UnityEngine.Playables
{
	/// <summary>
	/// A graph here holds only its director, one root node and a validity flag. Its nodes have no
	/// inputs, only a behaviour and a speed.
	/// </summary>
	internal class GraphData
	{
		internal readonly PlayableDirector director;
		internal readonly PlayableNode root;
		internal bool valid = true;

		internal GraphData(PlayableDirector director)
		{
			this.director = director;
			root = new PlayableNode(this, null);
		}
	}

	internal class PlayableNode
	{
		internal readonly GraphData graph;
		internal readonly PlayableBehaviour behaviour;
		internal double speed = 1;

		internal PlayableNode(GraphData graph, PlayableBehaviour behaviour)
		{
			this.graph = graph;
			this.behaviour = behaviour;
		}
	}

	public struct PlayableGraph
	{
		internal GraphData data;

		internal PlayableGraph(GraphData data)
		{
			this.data = data;
		}

		public bool IsValid()
		{
			return data != null && data.valid;
		}

		/// <summary>
		/// The index is ignored, so every index gives the graph's single root. In Unity only a
		/// valid index names a root playable.
		/// </summary>
		public Playable GetRootPlayable(int index)
		{
			return new Playable(data != null ? data.root : null);
		}
	}

	public struct Playable
	{
		internal PlayableNode node;

		internal Playable(PlayableNode node)
		{
			this.node = node;
		}

		public static Playable Null { get { return new Playable(null); } }

		internal static Playable Create(PlayableGraph graph)
		{
			return new Playable(new PlayableNode(graph.data, null));
		}
	}

	public static class PlayableExtensions
	{
		public static void SetSpeed(this Playable playable, double value)
		{
			if (playable.node != null)
			{
				playable.node.speed = value;
			}
		}
	}

	public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
	{
		private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal PlayableNode node;

		// The template is copied, as Unity does, so each playable has its own behaviour.
		public static ScriptPlayable<T> Create(PlayableGraph graph, T template)
		{
			T behaviour = template != null ? (T)memberwiseClone.Invoke(template, null) : new T();
			return new ScriptPlayable<T> { node = new PlayableNode(graph.data, behaviour) };
		}

		public static ScriptPlayable<T> Create(PlayableGraph graph)
		{
			return new ScriptPlayable<T> { node = new PlayableNode(graph.data, new T()) };
		}

		public T GetBehaviour()
		{
			return node != null ? (T)node.behaviour : null;
		}

		public static implicit operator Playable(ScriptPlayable<T> playable)
		{
			return new Playable(playable.node);
		}
	}
}
