/*
 * Timeline behaviour that opens the bound UIRemote on the first frame processed with a binding,
 * remembers it, and closes it when the behaviour pauses, re-arming so the next play opens it
 * again.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Ratify
{
	[Serializable]
	public class UIRemoteBehavior : PlayableBehaviour
	{
		UIRemote lastReference;
		bool hasOpened = false;

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			UIRemote uiRemote = playerData as UIRemote;
			if (uiRemote == null) 
			{
				return;
			}

			if (hasOpened == false)
			{
				hasOpened = true;
				lastReference = uiRemote;
				uiRemote.Open();
			}
		}

		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			hasOpened = false;
			if (lastReference != null)
			{
				lastReference.Close();
			}
			base.OnBehaviourPause(playable, info);
		}
	}
}
