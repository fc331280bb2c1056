/*
 * Rebuilds the state-to-string map after deserialization, keeping repeated keys under free enum
 * values instead of dropping them.
 */
using System;
using UnityEngine;
using Utilities;

[Serializable] 
public class LevelStateStringDictionary : EditableSerializableDictionary<LevelIcon.eLevelState, string, LevelStateStringPair>
{
	public override void OnAfterDeserialize()
	{
		Clear();
		for (int i = 0; i < m_KeyValuePairList.Count; i++)
		{
			if (!ContainsKey(m_KeyValuePairList[i].Key))
				Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
			else
				AddUnderFreeKey((int)m_KeyValuePairList[i].Key+i, m_KeyValuePairList[i].Value);
		}
	}
}
