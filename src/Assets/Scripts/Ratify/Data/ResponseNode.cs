using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A reply of the interviewed character.
	/// </summary>
	public class ResponseNode : InterviewNode
	{
		[SerializeField]
		private Token awardToken;
		[SerializeField]
		private Character.Expression expression;
		// Ids of the follow-up choices
		[SerializeField]
		private int[] actions = new int[0];

		public Token AwardToken
		{
			get { return awardToken; }
		}
		public Character.Expression Expression
		{
			get { return expression; }
		}

		public IEnumerable<ActionNode> GetActions()
		{
			return graph.nodes.OfType<ActionNode>().Where(x => actions.Contains(x.Id));
		}
	}
}
