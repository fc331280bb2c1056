/*
 * A store scroll entry that, on Start, picks one of two name plates by the current language and
 * exposes its serialized character id as eCharacterId. A NamePlate pairs a root object with the
 * outlines drawn on its text.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreScrollDataItem : ScrollDataItem
{
	#region Local Classes
	[System.Serializable]
	private class NamePlate
	{
		[SerializeField]
		private GameObject m_ParentObject;

		[SerializeField]
		private List<DiscountTextOutline> m_Outlines;

		public GameObject ParentObject
		{
			get
			{
				return m_ParentObject;
			}
		}

		public void SetupOutline()
		{
			for (int i = 0; i < m_Outlines.Count; i++)
			{
				m_Outlines[i].SetupOutline();
			}
		}
	}
	#endregion

	#region Variables

	[Header("Store")]
	[Header("Default")]
	[SerializeField]
	private NamePlate m_DefaultNamePlate;

	[SerializeField]
	private bool m_UseOutlineForDefault;

	[Header("Split")]
	[SerializeField]
	private List<string> m_SplitTitleLanguages;

	[SerializeField]
	private NamePlate m_SplitTitleNameplate;

	[SerializeField]
	[TypeSafeEnum(typeof(eCharacterId))]
	[Header("Character")]
	private string m_CharacterId;

	#endregion

	#region Getters/Setters

	public eCharacterId CharacterId
	{
		get
		{
			return (eCharacterId)m_CharacterId;
		}
	}
	#endregion

	#region Unity functions

	private void Start()
	{
		// Languages in m_SplitTitleLanguages use the split plate, whose outlines are always set
		// up. All other languages hide the split plate and set up the default plate's outlines
		// only when m_UseOutlineForDefault is on.
		if (m_SplitTitleLanguages.Contains(LocalizationManager.Instance.Language))
		{
			m_DefaultNamePlate.ParentObject.SetActive(false);
			m_SplitTitleNameplate.SetupOutline();
		}
		else
		{
			m_SplitTitleNameplate.ParentObject.SetActive(false);

			if (m_UseOutlineForDefault)
			{
				m_DefaultNamePlate.SetupOutline();
			}
		}
	}
	#endregion
}
