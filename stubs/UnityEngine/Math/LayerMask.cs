// Stand-in for the engine's LayerMask: layer names to numbers, from a table that grows as names are asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		// The project's layer settings are not shipped, so a name not yet known takes the next
		// of the 32 layers; -1 once they are all taken or for an empty name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (names)
			{
				int index = names.IndexOf(layerName);
				if (index >= 0)
				{
					return index;
				}
				if (names.Count >= 32)
				{
					return -1;
				}
				names.Add(layerName);
				return names.Count - 1;
			}
		}
	}
}
