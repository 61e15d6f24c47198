using System.Linq;
using UnityEngine;

namespace Ratify.Data
{
	/// <summary>
	/// A player choice.
	/// </summary>
	public class ActionNode : InterviewNode
	{
		// null = always open; else the option is locked until this token is deposited
		[SerializeField]
		private Token requireToken;
		// Id of the reply (0 = none)
		[SerializeField]
		private int response;

		public Token RequireToken
		{
			get { return requireToken; }
		}

		public ResponseNode GetResponse()
		{
			return graph.nodes.OfType<ResponseNode>().Where(x => x.Id == response).FirstOrDefault();
		}
	}
}
