using System;

/// <summary>
/// Base of the per-resolution settings an asset builder keeps (e.g. <see cref="AtlasBuilderResolution"/>,
/// one entry per output resolution of an atlas). Serialized data only.
/// </summary>
[Serializable]
public class AssetResolution
{
	#region Constructors
	public AssetResolution()
	{
	}
	#endregion
}
