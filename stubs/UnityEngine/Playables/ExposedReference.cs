// Stand-in of the Unity engine (UnityEngine): PropertyName, ExposedReference<T> and IExposedPropertyTable (a PlayableDirector's references).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct PropertyName
	{
		[SerializeField]
		private string m_Name;

		public PropertyName(string name)
		{
			m_Name = name;
		}

		public static implicit operator PropertyName(string name)
		{
			return new PropertyName(name);
		}

		public static bool operator ==(PropertyName a, PropertyName b)
		{
			return a.m_Name == b.m_Name;
		}

		public static bool operator !=(PropertyName a, PropertyName b)
		{
			return a.m_Name != b.m_Name;
		}

		public override bool Equals(object other)
		{
			return other is PropertyName && this == (PropertyName)other;
		}

		public override int GetHashCode()
		{
			return m_Name != null ? m_Name.GetHashCode() : 0;
		}

		public override string ToString()
		{
			return m_Name;
		}
	}

	public interface IExposedPropertyTable
	{
		void SetReferenceValue(PropertyName id, Object value);
		Object GetReferenceValue(PropertyName id, out bool idValid);
	}

	// The editor gave each reference a unique exposedName; a host building assets in code sets it.
	[Serializable]
	public struct ExposedReference<T> where T : Object
	{
		public PropertyName exposedName;
		public Object defaultValue;

		public T Resolve(IExposedPropertyTable resolver)
		{
			if (resolver != null)
			{
				bool valid;
				Object value = resolver.GetReferenceValue(exposedName, out valid);
				if (valid)
				{
					return value as T;
				}
			}
			return defaultValue as T;
		}
	}
}
