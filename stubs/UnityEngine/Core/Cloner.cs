// Stand-in of the Unity engine (UnityEngine): Object.Instantiate, a deep copy of an object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
	// Copies what Unity serializes: for the game's types public and [SerializeField] fields; for the stand-in's own
	// types every field not marked [NonSerialized]. References to objects or components inside the copied tree point
	// at the copies, other engine objects are shared, [Serializable] plain objects are copied, UnityEvents and
	// delegates stay as the new object's constructor made them.
	internal static class Cloner
	{
		private static readonly object Skip = new object();

		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}

		internal static Object Instantiate(Object original, Transform parent)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				Object copy = (Object)Create(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Object result = null;
			Engine.BuildInto(null, () =>
			{
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				GameObject clone = CloneTree(source, map, pairs);
				clone.name = source.name + "(Clone)";
				if (parent != null)
				{
					clone.transform.SetParent(parent, false);
				}
				foreach (KeyValuePair<Component, Component> pair in pairs)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
				result = (Object)map[original];
			});
			return result;
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject clone = new GameObject(source.name);
			map[source] = clone;
			clone.activeSelfFlag = source.activeSelfFlag;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.isStatic = source.isStatic;
			if (source.transform is RectTransform)
			{
				Engine.MakeRectTransform(clone);
			}
			map[source.transform] = clone.transform;
			pairs.Add(new KeyValuePair<Component, Component>(source.transform, clone.transform));
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = (Component)Create(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)copy).enabledFlag = b.enabledFlag;
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				Engine.Attach(clone, copy);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = CloneTree(child.gameObject, map, pairs);
				childClone.sceneData = null;
				childClone.transform.parentTransform = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		internal static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					if (!engineType && !((f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					object value = CloneValue(f.GetValue(source), map, engineType);
					if (value != Skip)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		private static object CloneValue(object value, Dictionary<object, object> map, bool engineType)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			// Here, a [Serializable] plain object reached through two fields maps to one shared
			// copy. Unity serializes such objects by value, so it gives each field its own copy.
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			Type type = value.GetType();
			if (value is Object || value is string || type.IsPrimitive || type.IsEnum || value is decimal)
			{
				return value;
			}
			if (value is Delegate || value is UnityEventBase)
			{
				return Skip;
			}
			// This stub copies any struct field by field. Unity serializes only [Serializable]
			// structs and its own value types, and leaves other struct fields at their defaults.
			if (type.IsValueType)
			{
				object copy = Activator.CreateInstance(type);
				CopyFields(value, copy, map);
				return copy;
			}
			// Arrays and lists nested inside arrays or lists are copied at every depth here, while
			// Unity does not serialize a list or array whose elements are themselves lists or
			// arrays.
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					object item = CloneValue(array.GetValue(i), map, engineType);
					copy.SetValue(item == Skip ? null : item, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
				{
					object v = CloneValue(item, map, engineType);
					copy.Add(v == Skip ? null : v);
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is IDictionary))
			{
				object copy = Create(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			if (!engineType)
			{
				return Skip;
			}
			IDictionary dictionary = value as IDictionary;
			if (dictionary != null && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (DictionaryEntry entry in dictionary)
				{
					object v = CloneValue(entry.Value, map, engineType);
					copy[entry.Key] = v == Skip ? null : v;
				}
				return copy;
			}
			return value;
		}
	}
}
