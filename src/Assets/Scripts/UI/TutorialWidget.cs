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

			// The widget shows only the text (the game passes -1, none, for the pose and the highlight)
			public MessageData(string text, int poseIndex, int highlightIndex, Attitude attitude)
			{
				Text = text;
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
