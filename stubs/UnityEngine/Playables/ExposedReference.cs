// Stand-in of the Unity engine (UnityEngine): PropertyName and ExposedReference<T> (a PlayableDirector's references).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct PropertyName
	{
	}

	// The editor gave each reference a unique exposedName; no clip of the stand-in resolves one.
	[Serializable]
	public struct ExposedReference<T> where T : Object
	{
		public PropertyName exposedName;
	}
}
