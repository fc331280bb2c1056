using System.Collections.Generic;

/// <summary>
/// Needed to avoid namespace collision
/// </summary>
public interface ISwrveAssetController
{
	/// <summary>
	/// A HashSet means each asset name is reported at most once.
	/// </summary>
	HashSet<string> GetAssetsOnDisk();
	bool IsAssetInCache(string asset);
}
