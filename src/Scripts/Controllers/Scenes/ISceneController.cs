using System.Collections;

namespace Ratify
{
	/// <summary>
	/// The controller of a scene group: GameManager initializes it after loading its scenes and deinitializes it before unloading them.
	/// </summary>
	public interface ISceneController
	{
		/// <summary>
		/// Coroutines, so a controller can spread its setup or teardown over several frames.
		/// </summary>
		IEnumerator Initialize(Session session);
		IEnumerator Deinitialize(Session session);
	}
}
