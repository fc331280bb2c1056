using UnityEngine;

// Interface for the serializable dictionary instance (for components that expect a non-generic dictionary)
public class CustomSerializableDictionary : MonoBehaviour
{
	[System.Serializable]
	public class StringStringPair : Utilities.SerializableKeyValuePair<string, string>
	{
	}

	[System.Serializable]
	public class StringStringDictionary : Utilities.EditableSerializableDictionary<string, string, StringStringPair>
	{
		public override void OnAfterDeserialize()
		{
			// The dictionary is rebuilt from the serialized list each time, so old entries are
			// cleared first.
			Clear();

			for(int i = 0; i < m_KeyValuePairList.Count; i++)
			{
				// Duplicate keys are stored with their index appended
				if(!ContainsKey(m_KeyValuePairList[i].Key))
				{
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				}
				else
				{
					// Duplicates are kept under a new key, never dropped. For example, "a" at
					// index 3 becomes "a3", and becomes "a33" if "a3" already exists.
					string newKey = m_KeyValuePairList[i].Key + i;
					while(ContainsKey(newKey))
					{
						newKey += i;
					}
					Add(newKey, m_KeyValuePairList[i].Value);
				}
			}
		}
	}
}
