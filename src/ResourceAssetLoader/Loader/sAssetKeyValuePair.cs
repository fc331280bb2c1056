using System;

namespace ResourceAssetLoader
{
	/// <summary>
	/// A loader key and the Resources path of the prefab it loads.
	/// </summary>
	[Serializable]
	public struct sAssetKeyValuePair
	{
		public string key;
		public string AssetPath;
	}
}
