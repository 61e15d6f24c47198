// Stand-in of the Unity engine (UnityEngine.Timeline): ControlPlayableAsset, a clip asset whose source GameObject is an
// exposed reference (no clip of the stand-in plays one).
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public class ControlPlayableAsset : PlayableAsset
	{
		public ExposedReference<GameObject> sourceGameObject;
	}
}
