// Stand-in of the Unity engine (UnityEngine.Timeline): TimelineClip, ClipCaps, ITimelineClipAsset.
using System;

namespace UnityEngine.Timeline
{
	/// <summary>
	/// Clips keep only start, duration, name and asset, with no clip-in, easing or blending as in
	/// Unity.
	/// </summary>
	[Serializable]
	public class TimelineClip
	{
		[SerializeField]
		private double m_Start;
		[SerializeField]
		private double m_Duration;
		[SerializeField]
		private string m_DisplayName;
		[SerializeField]
		private Object m_Asset;

		public double start
		{
			get { return m_Start; }
			set { m_Start = value; }
		}

		public double duration
		{
			get { return m_Duration; }
			set { m_Duration = value; }
		}

		public double end { get { return m_Start + m_Duration; } }

		public string displayName
		{
			get { return m_DisplayName; }
			set { m_DisplayName = value; }
		}

		public Object asset
		{
			get { return m_Asset; }
			set { m_Asset = value; }
		}
	}

	[Flags]
	public enum ClipCaps
	{
		None = 0
	}

	public interface ITimelineClipAsset
	{
		ClipCaps clipCaps { get; }
	}
}
