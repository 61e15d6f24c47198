// Stand-in of the Unity engine (UnityEngine.Playables): PlayableAsset and PlayableBinding.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
	public abstract class PlayableAsset : ScriptableObject
	{
		// What a clip of this asset plays (none unless a subclass makes one).
		public virtual Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			return Playable.Null;
		}

		/// <summary>
		/// Zero here, whereas Unity's default duration is infinite.
		/// </summary>
		public virtual double duration { get { return 0; } }

		public virtual IEnumerable<PlayableBinding> outputs { get { yield break; } }
	}

	// One output of an asset: a track, named by the track's name.
	public struct PlayableBinding
	{
		public string streamName { get; private set; }
		public Object sourceObject { get; private set; }

		internal PlayableBinding(string streamName, Object sourceObject)
		{
			this.streamName = streamName;
			this.sourceObject = sourceObject;
		}
	}
}
