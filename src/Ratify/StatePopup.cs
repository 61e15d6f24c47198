using Ratify.UI;
using TMPro;
using UnityEngine;

namespace Ratify
{
	/// <summary>
	/// The popup above a pawn or a convention: the state's name and its attitude pie chart.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class StatePopup : MonoBehaviour
	{
		public enum ModeType
		{
			// Where a pawn stands
			Location,
			// The outcome of a convention
			Result
		}

		[SerializeField]
		private TMP_Text stateName = null;
		[SerializeField]
		private StatePieChart pieChart = null;

		private State state;

		public void SetState(State state)
		{
			this.state = state;
			stateName.text = state.Data.DisplayName;
		}

		public void SetAttitude(Attitude attitude)
		{
			pieChart.SetAttitude(attitude);
		}

		public void SetMode(ModeType mode)
		{
			pieChart.ShowFinalStance(mode == ModeType.Result ? state.FinalStance : null);
		}

		public void SetReveal(bool reveal)
		{
			pieChart.SetReveal(reveal);
		}

		public void Show()
		{
			GetComponent<Animator>().SetTrigger("on");
		}

		public void Hide()
		{
			GetComponent<Animator>().SetTrigger("off");
		}
	}
}
