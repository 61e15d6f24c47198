using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// An interviewable character together with its dialogue.
	/// </summary>
	public class InterviewContext : DatabaseObject
	{
		[SerializeField]
		private Character character;
		[SerializeField]
		private Interview interview;

		public Character Character
		{
			get { return character; }
		}
		public Interview Interview
		{
			get { return interview; }
		}
	}
}
