using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The items of a ScrollItemController, in scrolling order.
/// </summary>
[System.Serializable]
public class ScrollData
{
	[SerializeField]
	protected List<ScrollDataItem> m_ComponentList = new List<ScrollDataItem>();

	public List<ScrollDataItem> ComponentList
	{
		get { return m_ComponentList; }
	}
}
