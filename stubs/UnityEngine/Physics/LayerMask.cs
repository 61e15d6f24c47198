// Stand-in of the Unity engine (UnityEngine): LayerMask; a layer name not yet known gets the next free user layer (8 and up).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			int layer = names.IndexOf(layerName);
			if (layer < 0 && names.Count < 32)
			{
				names.Add(layerName);
				layer = names.Count - 1;
			}
			return layer;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
