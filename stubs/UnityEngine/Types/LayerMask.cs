// Stand-in for Unity's UnityEngine.LayerMask: layer numbers by name (Unity's built-in layers, project layers from 8 up in order of first use).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int nextUserLayer = 8;

		/// <summary>
		/// The project's own layers (such as "Battle") are set up in the editor, which is not here;
		/// each new name gets the next free user layer, up to 31, and -1 after that.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int layer;
			if (layers.TryGetValue(layerName, out layer)) return layer;
			if (nextUserLayer > 31) return -1;
			layers[layerName] = nextUserLayer;
			return nextUserLayer++;
		}
	}
}
