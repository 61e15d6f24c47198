using System;

namespace Ratify.Data
{
	/// <summary>
	/// The interviews one slot of a round is chosen from.
	/// </summary>
	[Serializable]
	public class InterviewPool
	{
		public InterviewContext[] Interviews = new InterviewContext[0];
	}
}
