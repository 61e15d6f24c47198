using UnityEngine.Playables;

namespace Pelnono.TimelineLabel
{
	/// <summary>
	/// Tells the observer bound to the label track when the director's time enters and leaves a label.
	/// </summary>
	public class TimelineLabelBehaviour : PlayableBehaviour
	{
		public TimelineLabel Label;

		private TimelineLabelObserver observer;

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			if (observer == null)
			{
				observer = playerData as TimelineLabelObserver;
				if (observer != null)
				{
					observer.OnEnter.Invoke(Label);
				}
			}
		}

		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			if (observer != null)
			{
				var exited = observer;
				observer = null;
				exited.OnExit.Invoke(Label);
			}
		}
	}
}
