// Stand-in of Cinemachine (outside package of the Unity engine), namespace Cinemachine.Timeline: CinemachineShot, a clip
// asset whose camera is an exposed reference (no clip of the stand-in plays one).
using UnityEngine;
using UnityEngine.Playables;

namespace Cinemachine.Timeline
{
	public class CinemachineShot : PlayableAsset
	{
		public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;
	}
}
