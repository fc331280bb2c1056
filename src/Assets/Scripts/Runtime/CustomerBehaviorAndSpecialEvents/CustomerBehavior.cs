/*
 * Nested, serializable lookup tables: prop category to prop frequency to either a
 * FrequencyCalculator or a list of strings. Each dictionary class is rebuilt after deserialization
 * from its serialized m_KeyValuePairList, one entry per pair. The pair classes give that list
 * concrete generic types. Outer dictionaries hold inner dictionaries as values, so each level
 * rebuilds through its own override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

/// <summary>
/// Maps each prop category to its own per-frequency calculator table.
/// </summary>
[Serializable]
public class PropCategoryPropFrequencyFrequencyCalculatorDictionary : EditableSerializableDictionary<CustomerPropDefinition.ePropCategory, PropFrequencyFrequencyCalculatorDictionary, PropCategoryPropFrequencyFrequencyCalculatorPair>
{
    public override void OnAfterDeserialize()
    {
        // Empties the live map first so it is rebuilt only from the serialized list, without
        // entries left from an earlier pass.
        Clear();

        for (int i = 0; i < m_KeyValuePairList.Count; i++)
        {
            // The first pair seen for a key wins the real key; later pairs with the same key are
            // not dropped.
            if (!ContainsKey(m_KeyValuePairList[i].Key))
            {
                Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
            }
            else
            {
                // A repeated key is passed on as its enum integer plus the list index, e.g. key
                // value 2 at index 5 gives 7.
                AddUnderFreeKey((int)m_KeyValuePairList[i].Key + i, m_KeyValuePairList[i].Value);
            }
        }
    }
}

/// <summary>
/// Maps each prop category to a per-frequency table of string lists.
/// </summary>
[Serializable]
public class PropCategoryPropFrequencyListStringDictionary : EditableSerializableDictionary<CustomerPropDefinition.ePropCategory, PropFrequencyListStringDictionary, PropCategoryPropFrequencyListStringPair>
{
    /// <summary>
    /// Same rebuild and duplicate handling as the calculator table above.
    /// </summary>
    public override void OnAfterDeserialize()
    {
        Clear();

        for (int i = 0; i < m_KeyValuePairList.Count; i++)
        {
            if (!ContainsKey(m_KeyValuePairList[i].Key))
            {
                Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
            }
            else
            {
                AddUnderFreeKey((int)m_KeyValuePairList[i].Key + i, m_KeyValuePairList[i].Value);
            }
        }
    }
}

[Serializable]
public class PropFrequencyFrequencyCalculatorDictionary : EditableSerializableDictionary<CustomerPropDefinition.ePropFrequency, FrequencyCalculator, PropFrequencyFrequencyCalculatorPair>
{
    /// <summary>
    /// Inner level: frequency to calculator, with the same duplicate handling.
    /// </summary>
    public override void OnAfterDeserialize()
    {
        Clear();

        for (int i = 0; i < m_KeyValuePairList.Count; i++)
        {
            if (!ContainsKey(m_KeyValuePairList[i].Key))
            {
                Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
            }
            else
            {
                AddUnderFreeKey((int)m_KeyValuePairList[i].Key + i, m_KeyValuePairList[i].Value);
            }
        }
    }
}

/// <summary>
/// Concrete pair type used as the element of the category-to-calculator-table list.
/// </summary>
[Serializable]
public class PropCategoryPropFrequencyFrequencyCalculatorPair : SerializableKeyValuePair<CustomerPropDefinition.ePropCategory, PropFrequencyFrequencyCalculatorDictionary>
{
}

[Serializable]
public class PropFrequencyFrequencyCalculatorPair : SerializableKeyValuePair<CustomerPropDefinition.ePropFrequency, FrequencyCalculator>
{
}

[Serializable]
public class PropFrequencyListStringDictionary : EditableSerializableDictionary<CustomerPropDefinition.ePropFrequency, List<string>, PropFrequencyListStringPair>
{
    /// <summary>
    /// Values are the serialized lists themselves, added as they stand.
    /// </summary>
    public override void OnAfterDeserialize()
    {
        Clear();

        for (int i = 0; i < m_KeyValuePairList.Count; i++)
        {
            if (!ContainsKey(m_KeyValuePairList[i].Key))
            {
                Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
            }
            else
            {
                AddUnderFreeKey((int)m_KeyValuePairList[i].Key + i, m_KeyValuePairList[i].Value);
            }
        }
    }
}

[Serializable]
public class PropCategoryPropFrequencyListStringPair : SerializableKeyValuePair<CustomerPropDefinition.ePropCategory, PropFrequencyListStringDictionary>
{
}

/// <summary>
/// Concrete pair type for the frequency-to-string-list entries.
/// </summary>
[Serializable]
public class PropFrequencyListStringPair : SerializableKeyValuePair<CustomerPropDefinition.ePropFrequency, List<string>>
{
}
