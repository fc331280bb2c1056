using UnityEngine;

/// <summary>
/// One item of a ScrollItemController: the scroller places it along x, and m_ToBeDisplayed is its visual.
/// </summary>
public class ScrollDataItem : MonoBehaviour
{
	#region Member variables

	/// <summary>The visual of the item (the item's own GameObject when none is set).</summary>
	public GameObject		m_ToBeDisplayed		= null;

	[SerializeField]
	protected string		m_ItemId			= string.Empty;

	#endregion

	#region Properties

	/// <summary>
	/// The id the scroller finds the item by (GetItemIndexByItemId).
	/// </summary>
	public string ItemId
	{
		get { return m_ItemId; }
		set { m_ItemId = value; }
	}

	#endregion

	#region Unity API

	protected virtual void Awake()
	{
		if (m_ToBeDisplayed == null)
		{
			m_ToBeDisplayed = gameObject;
		}
	}

	#endregion
}
