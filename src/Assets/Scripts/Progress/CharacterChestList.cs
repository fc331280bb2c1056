/*
 * When the scene starts, initializes every CharacterChestInfo in the serialized list, in list
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterChestList : MonoBehaviour
{	
	#region Variables

	[SerializeField]
	protected List<CharacterChestInfo> m_ChestInfos = new List<CharacterChestInfo>();
	#endregion

	#region Unity functions

	private void Start()
	{
		foreach (CharacterChestInfo characterInfo in m_ChestInfos)
		{
			characterInfo.Initialize();
		}
	}
	#endregion
}
