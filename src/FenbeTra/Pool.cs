/*
 * Pool hands out active copies of the template, parented under the pool when they are first made.
 * Create reuses the most recently recycled instance if there is one. Otherwise it instantiates a
 * new copy and gives it a PooledObject whose Owner is this pool. Each created instance stays in
 * inUse until Recycle deactivates it and pushes it on the recycled stack, and RecycleAll and
 * DestroyAll sweep these lists. The pool resets nothing, so a reused instance keeps whatever state
 * it had when it was recycled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTra
{
	/// <summary>
	/// Makes copies of a template (usually the pool's first, inactive child) under the pool and reuses recycled ones.
	/// </summary>
	public class Pool : MonoBehaviour
	{
		[SerializeField]
		private GameObject template = null;

		private readonly List<GameObject> inUse = new List<GameObject>();
		private readonly Stack<GameObject> recycled = new Stack<GameObject>();

		public GameObject Create()
		{
			GameObject instance;
			// A reused instance is only reactivated, not reparented, so one recycled with
			// RecycleAll(false) comes back under its last parent.
			if (recycled.Count > 0)
			{
				instance = recycled.Pop();
			}
			else
			{
				instance = Instantiate(template, transform);
				// If the template already carries a PooledObject, every copy has one too, and only
				// its Owner is set.
				var pooled = instance.GetComponent<PooledObject>();
				if (pooled == null)
				{
					pooled = instance.AddComponent<PooledObject>();
				}
				pooled.Owner = this;
			}

			instance.SetActive(true);
			inUse.Add(instance);
			return instance;
		}

		public T Create<T>() where T : Component
		{
			// Gives null if the template has no T, though the instance is still counted as in use.
			return Create().GetComponent<T>();
		}

		public void Recycle(GameObject instance)
		{
			Recycle(instance, true);
		}

		public void Recycle<T>(T component) where T : Component
		{
			Recycle(component.gameObject, true);
		}

		/// <param name="reparent">Move the instances back under the pool.</param>
		public void RecycleAll(bool reparent)
		{
			// A copy is iterated because Recycle removes each instance from inUse.
			foreach (GameObject instance in inUse.ToArray())
			{
				Recycle(instance, reparent);
			}
		}

		public void DestroyAll()
		{
			foreach (GameObject instance in inUse.Concat(recycled))
			{
				// Objects destroyed elsewhere compare equal to null in Unity and are skipped; both
				// lists are cleared anyway.
				if (instance != null)
				{
					Destroy(instance);
				}
			}
			inUse.Clear();
			recycled.Clear();
		}

		private void Recycle(GameObject instance, bool reparent)
		{
			instance.SetActive(false);
			if (reparent)
			{
				instance.transform.SetParent(transform, false);
			}
			inUse.Remove(instance);
			recycled.Push(instance);
		}
	}
}
