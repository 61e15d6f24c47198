// Stand-in of the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's null semantics.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Object
	{
		[NonSerialized]
		private string objectName = "";
		[NonSerialized]
		internal bool destroyed;
		[NonSerialized]
		internal bool destroyPending;

		public string name
		{
			get { return ObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string ObjectName()
		{
			return objectName;
		}

		internal virtual void SetObjectName(string value)
		{
			objectName = value ?? "";
		}

		public override bool Equals(object other)
		{
			// Plain reference identity, so a destroyed object does not equal null through Equals
			// in this stub; Unity's Equals gives the same answer as its == operator.
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// A destroyed object compares equal to null, like Unity.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent);
		}

		// Deferred to the end of the frame, like Unity.
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.DestroyLater(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.DestroyNow(obj);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Engine.FindObjects(typeof(T)))
			{
				return (T)o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T)))
			{
				found.Add((T)o);
			}
			return found.ToArray();
		}
	}
}
