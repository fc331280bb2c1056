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
			{
				int newKey = (int)m_KeyValuePairList[i].Key+i;
				while (ContainsKey((LevelIcon.eLevelState)newKey))
					newKey++;
				Add((LevelIcon.eLevelState)newKey, m_KeyValuePairList[i].Value);
			}
		}
	}
}
