using System.Linq;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A node of an Interview graph.
	/// </summary>
	public abstract class InterviewNode : ScriptableObject
	{
		[SerializeField]
		private int id;
		[SerializeField]
		private string content;
		[SerializeField]
		private string[] tags = new string[0];

		public int Id
		{
			get { return id; }
		}
		public string Content
		{
			get { return content; }
		}

		// The graph holding this node (set by the graph)
		internal Interview graph;

		public bool HasTag(string tag)
		{
			return tags.Contains(tag);
		}
	}
}
