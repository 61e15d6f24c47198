// Stand-in of Cinemachine (outside package of the Unity engine), namespace Cinemachine.Timeline: CinemachineShot and CinemachineTrack.
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Cinemachine.Timeline
{
	[TrackClipType(typeof(CinemachineShot))]
	[TrackBindingType(typeof(CinemachineBrain))]
	public class CinemachineTrack : TrackAsset
	{
	}

	public class CinemachineShot : PlayableAsset
	{
		public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			ScriptPlayable<CinemachineShotPlayable> playable = ScriptPlayable<CinemachineShotPlayable>.Create(graph);
			playable.GetBehaviour().camera = VirtualCamera.Resolve(graph.GetResolver());
			return playable;
		}
	}

	// While the clip plays, its camera is the brain's live camera.
	internal class CinemachineShotPlayable : PlayableBehaviour
	{
		internal CinemachineVirtualCameraBase camera;
		private CinemachineBrain brain;

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			brain = playerData as CinemachineBrain;
			if (brain != null && camera != null)
			{
				brain.ActiveVirtualCamera = camera;
			}
		}

		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			if (brain != null && ReferenceEquals(brain.ActiveVirtualCamera, camera))
			{
				brain.ActiveVirtualCamera = null;
			}
		}
	}
}
