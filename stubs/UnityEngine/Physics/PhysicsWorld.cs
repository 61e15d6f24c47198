// Stand-in of the Unity engine (UnityEngine.StandIn): the physics step at the start of each frame (none at time scale 0): joints, bodies, then
// trigger overlaps. OnTriggerEnter/OnTriggerExit reach every MonoBehaviour (enabled or not, as in Unity) on both colliders'
// objects and on their rigidbodies' objects; a collider disabled, deactivated or destroyed ends its overlaps with an Exit.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class PhysicsWorld
	{
		private class Contact
		{
			public Collider a;
			public Collider b;
		}

		private static readonly List<Contact> contacts = new List<Contact>();

		internal static List<Collider> LiveColliders()
		{
			List<Collider> live = new List<Collider>();
			foreach (Object o in Engine.FindObjects(typeof(Collider)))
			{
				Collider collider = (Collider)o;
				if (collider.enabled)
				{
					live.Add(collider);
				}
			}
			return live;
		}

		internal static void Step()
		{
			foreach (Object o in Engine.FindObjects(typeof(Joint)))
			{
				((Joint)o).Follow();
			}
			foreach (Object o in Engine.FindObjects(typeof(Rigidbody)))
			{
				((Rigidbody)o).Move(Time.deltaTime);
			}

			List<Collider> live = LiveColliders();
			Bounds[] bounds = new Bounds[live.Count];
			Rigidbody[] bodies = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				bounds[i] = live[i].WorldBounds();
				bodies[i] = live[i].attachedRigidbody;
			}
			List<Contact> now = new List<Contact>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i];
					Collider b = live[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && (bodies[i] == null || bodies[i] != bodies[j])
						&& bounds[i].Intersects(bounds[j]) && a.Overlaps(b))
					{
						Contact c = new Contact();
						c.a = a;
						c.b = b;
						now.Add(c);
					}
				}
			}

			Contact[] before = contacts.ToArray();
			contacts.Clear();
			contacts.AddRange(now);
			foreach (Contact old in before)
			{
				if (Find(now, old) == null)
				{
					Send(old.a, "OnTriggerExit", old.b);
					Send(old.b, "OnTriggerExit", old.a);
				}
			}
			foreach (Contact c in now)
			{
				if (Find(before, c) == null)
				{
					Send(c.a, "OnTriggerEnter", c.b);
					Send(c.b, "OnTriggerEnter", c.a);
				}
			}
		}

		private static Contact Find(IEnumerable<Contact> list, Contact contact)
		{
			foreach (Contact c in list)
			{
				if ((ReferenceEquals(c.a, contact.a) && ReferenceEquals(c.b, contact.b)) || (ReferenceEquals(c.a, contact.b) && ReferenceEquals(c.b, contact.a)))
				{
					return c;
				}
			}
			return null;
		}

		// to the scripts on the collider's object and on its rigidbody's object (if another), while active
		private static void Send(Collider self, string message, Collider other)
		{
			if (self == null || !self.gameObject.activeInHierarchy)
			{
				return;
			}
			List<GameObject> targets = new List<GameObject>();
			targets.Add(self.gameObject);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
			{
				targets.Add(body.gameObject);
			}
			foreach (GameObject go in targets)
			{
				foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				{
					Engine.SendMessage(script, message, other);
				}
			}
		}

		internal static void Reset()
		{
			contacts.Clear();
		}
	}
}
