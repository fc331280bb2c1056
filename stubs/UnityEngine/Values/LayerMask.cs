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

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		// -1 for a name that is not in the table.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
			return -1;
		}
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? (s_Names[layer] ?? "") : "";
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}

		// For the host or a test: names a user layer (8..31) as the project's settings would.
		public static void SetLayerName(int layer, string layerName)
		{
			if (layer < 8 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer));
			s_Names[layer] = layerName;
		}
	}
}
