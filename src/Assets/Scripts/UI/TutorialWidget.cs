using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
	/// <summary>
	/// A speech bubble of the friend or the opponent that steps through its messages and then completes.
	/// </summary>
	public class TutorialWidget : MonoBehaviour
	{
		public enum CharacterType
		{
			Friend,
			Opponent
		}

		public struct MessageData
		{
			public string Text;
			// The game passes -1 (none) for both
			public int PoseIndex;
			public int HighlightIndex;
			public Attitude Attitude;

			public MessageData(string text, int poseIndex, int highlightIndex, Attitude attitude)
			{
				Text = text;
				PoseIndex = poseIndex;
				HighlightIndex = highlightIndex;
				Attitude = attitude;
			}
		}

		public event Action OnComplete;

		[SerializeField]
		private GameObject friendPortrait = null;
		[SerializeField]
		private GameObject opponentPortrait = null;
		[SerializeField]
		private TMP_Text messageText = null;
		[SerializeField]
		private Button nextButton = null;

		private MessageData[] messages = new MessageData[0];
		private int index;

		private void Awake()
		{
			nextButton.onClick.AddListener(HandleNextClick);
		}

		private void OnEnable()
		{
			ShowMessage(0);
		}

		public void SetCharacter(CharacterType type)
		{
			friendPortrait.SetActive(type == CharacterType.Friend);
			opponentPortrait.SetActive(type == CharacterType.Opponent);
		}

		public void SetContent(params MessageData[] messages)
		{
			this.messages = messages;
			ShowMessage(0);
		}

		private void ShowMessage(int index)
		{
			this.index = index;
			messageText.text = index < messages.Length ? messages[index].Text : string.Empty;
		}

		private void HandleNextClick()
		{
			if (index + 1 < messages.Length)
			{
				ShowMessage(index + 1);
			}
			else
			{
				OnComplete?.Invoke();
			}
		}
	}
}
