using UnityEngine;

/// <summary>
/// Marks an object as an item of a store pack (e.g. a creativity lab item): it is unlocked when its pack is free
/// or has been bought.
/// </summary>
public class LockableItem : MonoBehaviour
{
	#region Serialized fields

	[SerializeField]
	private string m_ItemName = string.Empty;

	#endregion

	#region Public properties

	/// <summary>
	/// The item id, as the pack catalogue names it.
	/// </summary>
	public string ItemName
	{
		get { return m_ItemName; }
		set { m_ItemName = value; }
	}

	/// <summary>
	/// Whether the pack holding this item is unlocked. An item of no pack is not locked by the store.
	/// </summary>
	public bool IsItemPackUnlocked
	{
		get
		{
			PackDefinitionData pack = PackDefinition.Instance.GetPackForItem( m_ItemName );
			return pack == null || IsPackUnlocked( pack.Name );
		}
	}

	#endregion

	#region Static methods

	/// <summary>
	/// Whether the pack is free or its store product has been bought.
	/// </summary>
	public static bool IsPackUnlocked( string packName )
	{
		return PackDefinition.Instance.IsPackFree( packName ) || InAppStore.Instance.IsProductUnlocked( packName );
	}

	#endregion
}
