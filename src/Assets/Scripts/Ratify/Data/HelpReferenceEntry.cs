using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// An entry of the Help Reference.
	/// </summary>
	public class HelpReferenceEntry : DatabaseObject
	{
		[SerializeField]
		private string title;
		[SerializeField]
		private string subtitle;
		// May hold <link=ID> glossary links
		[SerializeField]
		private string content;
		[SerializeField]
		private Sprite icon;

		public string Title
		{
			get { return title; }
		}
		public string Subtitle
		{
			get { return subtitle; }
		}
		public string Content
		{
			get { return content; }
		}
		public Sprite Icon
		{
			get { return icon; }
		}
	}
}
