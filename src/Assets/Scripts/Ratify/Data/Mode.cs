using System;
using System.Linq;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A way to play: historical or freeplay.
	/// </summary>
	public class Mode : DatabaseObject
	{
		[Serializable]
		public class Round
		{
			// Title of the round results
			public string RoundCompleteDate;
			public InterviewPool[] InitialInterviews = new InterviewPool[0];
			public InterviewPool[] AdditionalInterviews = new InterviewPool[0];
			// Interviews before the pamphlet
			public int MaxInterviews;
			// Conventions held at the end of the round
			public int ConventionCount;
		}

		[Serializable]
		public class StateAttitudeSet
		{
			public Attitude[] Attitudes = new Attitude[0];
		}

		[Serializable]
		public class StateAttitude
		{
			public State State;
			public Attitude Attitude;
		}

		[SerializeField]
		private bool randomize;
		[SerializeField]
		private Round[] rounds = new Round[0];
		// In the order they are held (historical order)
		[SerializeField]
		private State[] conventions = new State[0];
		// Starting attitudes to draw from when randomized
		[SerializeField]
		private StateAttitudeSet[] stateAttitudeSets = new StateAttitudeSet[0];
		// Historical starting attitudes (a state not listed starts neutral)
		[SerializeField]
		private StateAttitude[] stateAttitudes = new StateAttitude[0];
		// One per convention
		[SerializeField]
		private string[] timelineDates = new string[0];

		public bool Randomize
		{
			get { return randomize; }
		}
		public Round[] Rounds
		{
			get { return rounds; }
		}
		public State[] Conventions
		{
			get { return conventions; }
		}
		public StateAttitudeSet[] StateAttitudeSets
		{
			get { return stateAttitudeSets; }
		}
		public string[] TimelineDates
		{
			get { return timelineDates; }
		}

		public Attitude GetStateAttitude(State state)
		{
			var entry = stateAttitudes.Where(x => x.State == state).FirstOrDefault();
			return entry == null ? Attitude.Neutral : entry.Attitude;
		}
	}
}
