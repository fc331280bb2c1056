using UnityEngine;

/// <summary>
/// The scrolling pack cards of the store front: knows which packs are owned (free or bought) and
/// refreshes the cards below it.
/// </summary>
public class StoreFrontScrollData : MonoBehaviour
{
	#region Unity functions

	protected virtual void Start()
	{
		RefreshPacks();
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Whether the pack is free or its product has been bought.
	/// </summary>
	public bool IsPackOwned( string packName )
	{
		return IsPackFree( packName ) || InAppStore.Instance.IsProductUnlocked( packName );
	}

	/// <summary>
	/// Refreshes every pack card below this object.
	/// </summary>
	public void RefreshPacks()
	{
		foreach ( StorePackController pack in GetComponentsInChildren<StorePackController>( true ) )
		{
			pack.UpdatePackVisual();
		}
	}

	#endregion

	#region Protected methods

	/// <summary>
	/// Whether the pack is given for free. The store alone knows none: games that have free packs say which.
	/// </summary>
	protected virtual bool IsPackFree( string packName )
	{
		return false;
	}

	#endregion
}
