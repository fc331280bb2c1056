/*
 * Marks a drop target for one creativity lab slot and item type, giving its center as the middle
 * of its 2D collider bounds, or its transform position when Awake found no collider.
 */
using UnityEngine;

public class CreativityLabScrollDataDrop : MonoBehaviour
{
	[SerializeField]
	private int m_SlotNumber = 1;

	[SerializeField]
	private CreativityLabState.eItemType m_ItemType = CreativityLabState.eItemType.ICE_CREAM;

	private Collider2D m_Collider;

	public int SlotNumber
	{
		get
		{
			return m_SlotNumber;
		}
	}

	public CreativityLabState.eItemType ItemType
	{
		get
		{
			return m_ItemType;
		}
	}

	public Vector3 CenterPosition
	{
		get
		{
			if (m_Collider == null)
			{
				return base.transform.position;
			}
			return m_Collider.bounds.center;
		}
	}

	private void Awake()
	{
		m_Collider = GetComponent<Collider2D>();
	}
}
