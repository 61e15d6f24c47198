/*
 * Timeline clip asset that builds a UIRemoteBehavior playable from its serialized template and
 * declares no clip capabilities such as blending or looping.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Ratify
{
	[Serializable]
	public class UIRemoteClip : PlayableAsset, ITimelineClipAsset
	{
		[SerializeField]
		UIRemoteBehavior template = new UIRemoteBehavior();

		public ClipCaps clipCaps { get { return ClipCaps.None; }}

		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			return ScriptPlayable<UIRemoteBehavior>.Create(graph, template);
		}
	}
}
