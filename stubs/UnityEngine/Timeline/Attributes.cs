// Stand-in of the Unity engine (UnityEngine.Timeline): the track attributes TrackColor, TrackClipType, TrackBindingType.
using System;

namespace UnityEngine.Timeline
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TrackColorAttribute : Attribute
	{
		public TrackColorAttribute(float r, float g, float b)
		{
		}
	}

	// The clip asset type of a track: TrackAsset.CreateDefaultClip() makes one.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TrackClipTypeAttribute : Attribute
	{
		public readonly Type inspectedType;

		public TrackClipTypeAttribute(Type clipClass)
		{
			inspectedType = clipClass;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TrackBindingTypeAttribute : Attribute
	{
		public TrackBindingTypeAttribute(Type type)
		{
		}
	}
}
