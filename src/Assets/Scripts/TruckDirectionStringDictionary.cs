/*
 * Rebuilds the runtime dictionary from the serialized pair list after Unity deserializes it, so
 * edited direction-to-string pairs become lookups.
 */
using UnityEngine;

[System.Serializable]
public class TruckDirectionStringDictionary : Utilities.EditableSerializableDictionary<SubMapTruck.eDirection, string, TruckDirectionStringPair>
{
	public override void OnAfterDeserialize()
	{
		Clear();
		for ( int i = 0; i < m_KeyValuePairList.Count; ++i ) 
		{			
			if ( !ContainsKey( m_KeyValuePairList[i].Key ) ) {
				Add( m_KeyValuePairList[i].Key , m_KeyValuePairList[i].Value );
			} else { // If there are duplicate keys, then add things anyway
				// The repeated direction's integer value plus its index is passed as the key:
				// value 2 at index 3 gives 5.
				AddUnderFreeKey( (int)m_KeyValuePairList[i].Key + i, m_KeyValuePairList[i].Value );
			}
			
		}
	}
}
