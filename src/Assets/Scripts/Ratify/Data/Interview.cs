using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A dialogue graph: player choices (ActionNode) and replies (ResponseNode), connected by node Id.
	/// </summary>
	public class Interview : DatabaseObject
	{
		[SerializeField]
		private int maxVisitableBranches;

		public List<InterviewNode> nodes = new List<InterviewNode>();

		public int MaxVisitableBranches
		{
			get { return maxVisitableBranches; }
		}

		/// <summary>
		/// The first player line: the first ActionNode of the graph.
		/// </summary>
		public ActionNode Root
		{
			get { return nodes.OfType<ActionNode>().FirstOrDefault(); }
		}

		private void OnEnable()
		{
			foreach (var node in nodes)
			{
				node.graph = this;
			}
		}
	}
}
