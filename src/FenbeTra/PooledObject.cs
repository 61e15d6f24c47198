using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Marks an object made by a Pool.
	/// </summary>
	public class PooledObject : MonoBehaviour
	{
		/// <summary>
		/// Token reaches its TokenFactory through this pool's GameObject, so Owner must be set
		/// before Token.Refresh or Upgrade runs.
		/// </summary>
		public Pool Owner { get; internal set; }
	}
}
