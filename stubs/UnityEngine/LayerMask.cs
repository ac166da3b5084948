// Stand-in for UnityEngine.LayerMask (Unity engine): layer names over the project's fixed layer table.
using System;

namespace UnityEngine
{
	public partial struct LayerMask
	{
		// Unity's built-in layers, then the project's own layers (the names src/ asks for).
		static readonly string[] s_layerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Player", "GrabNode", "GrabHandle", "Death", "Level", "Bounds", "Collectible", "CoinChunk", "PrizeRender",
		};

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(s_layerNames, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
