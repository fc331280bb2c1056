// Stand-in for UnityEngine.LayerMask: layer bit mask and the project's layer names (Unity's built-ins plus the user layers the game names).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// The project's layer table: Unity's built-in layers, then user layers from 8 on.
		static readonly string[] s_Names = new string[32];
		static LayerMask()
		{
			s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
			s_Names[8] = "Screenshot"; s_Names[9] = "TextOutline";
		}

		// -1 for a name that is not in the table.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
			return -1;
		}
	}
}
