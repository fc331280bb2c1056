using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dictionary to hold truck type-truck game object key value pairs.
/// </summary>
[System.Serializable]
public class TruckTypeTruckPairDictionary : Utilities.EditableSerializableDictionary<SubMapTruck.eTruckType, SubMapTruck, TruckTypeTruckPair>
{
	/// <summary>
	/// Called after the dictionary deserializes from the editor to make sure no duplicates can exist.
	/// </summary>
	public override void OnAfterDeserialize()
	{
		this.Clear();
		for (int i = 0; i < m_KeyValuePairList.Count; ++i)
		{
			if (!this.ContainsKey(m_KeyValuePairList[i].Key))
			{
				this.Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
			}
			else
			{
				this.AddUnderFreeKey((int)m_KeyValuePairList[i].Key + i, m_KeyValuePairList[i].Value);
			}
		}
	}
}

/// <summary>
/// Truck type-truck game object key value pair.
/// </summary>
[System.Serializable] 
public class TruckTypeTruckPair : Utilities.SerializableKeyValuePair<SubMapTruck.eTruckType, SubMapTruck> 
{}
