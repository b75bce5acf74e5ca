// Stand-in for UnityEngine.LayerMask: the project's layer names (Unity's built-in ones, then the layers the scripts name).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"GUI", "GUIBake", "Player", "Enemy", "Level", "Level Only", "Player Only", "Collateral", "Projectile Bounce", "Manhole"
		};

		public static int NameToLayer(string layerName)
		{
			return layerName == "" ? -1 : Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}
	}
}
