/*
 * Holds three serializable dictionaries that map each device tier to a value: frequency settings,
 * a float, or a particle system. Each one rebuilds itself from its serialized key-value list after
 * deserialization. A repeated tier is given the first unused tier value, and repeats beyond the
 * number of tiers are left out. Lookups return the exact tier's entry when present, otherwise the
 * entry chosen by TieredOptimizationHelper.GetNextBestDeviceClass from a read-only copy of the
 * keys, and a type default when the dictionary is empty. The three classes repeat the same logic
 * with only the value type changed, so a change to one reaches the others only if it is repeated
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serves only as a container for the nested types; it declares no fields or callbacks of its own.
/// </summary>
public class TieredOptimizationDictionaries : MonoBehaviour
{
    // Allows setting different values per device tier
    [System.Serializable]
    public struct sFrequencyValues
    {
        /// <summary>
        /// The Range attribute limits StartingProbability to 0–1 only for what the Inspector lets
        /// you enter; values set by other means are not clamped here.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]private float m_StartingProbability;
        /// <summary>
        /// The fields are exposed through properties without setters, so code can read them but not
        /// change them.
        /// </summary>
        public float StartingProbability { get { return m_StartingProbability; } }
        [SerializeField]
        private int m_NbCyclesUntilForced;
        public int NbCyclesUntilForced { get { return m_NbCyclesUntilForced; } }
    }

    /// <summary>
    /// Serializable row type for the list the dictionary is stored as; it is a class, so the key
    /// reassignment in OnAfterDeserialize changes the stored row itself.
    /// </summary>
    [System.Serializable]
    public class OptimizedFrequency : Utilities.SerializableKeyValuePair<TieredOptimizationHelper.eDeviceClass, sFrequencyValues>{}
    /// <summary>
    /// Keys are device tiers, so the dictionary holds at most one entry per tier.
    /// </summary>
    [System.Serializable]
    public class OptimizedFrequencies : Utilities.EditableSerializableDictionary<TieredOptimizationHelper.eDeviceClass, sFrequencyValues, OptimizedFrequency>
    {
        /// <summary>
        /// Builds a new List copy of the current keys on every access and wraps it read-only, so
        /// GetNextBestDeviceClass gets a snapshot it cannot use to change the dictionary.
        /// </summary>
        protected System.Collections.Generic.IList<TieredOptimizationHelper.eDeviceClass> ReadonlyKeys
        {
            get
            {
                return new System.Collections.Generic.List<TieredOptimizationHelper.eDeviceClass>(Keys).AsReadOnly();
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from m_KeyValuePairList in list order, so earlier rows keep
        /// their keys and later duplicates are moved. Example with three tiers and rows keyed 0, 0,
        /// 0, 0: row 0 adds key 0. Row 1 is a duplicate at index 1, so the scan finds 1 free and
        /// rewrites the row to 1. Row 2 becomes 2. Row 3 is a duplicate at index 3, which is not
        /// below 3, so only the warning is logged.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            // Clearing first discards entries from an earlier deserialization, so only the current
            // list contents remain.
            Clear();

            // Counts enum names, so the free-key scan below covers the integers 0 up to this count
            // minus one, cast to the enum.
            int totalDeviceTierTypes = System.Enum.GetNames(typeof(TieredOptimizationHelper.eDeviceClass)).Length;

            for (int deviceTierIndex = 0; deviceTierIndex < m_KeyValuePairList.Count; deviceTierIndex++)
            {
                // The first occurrence of a key is added as it stands.
                if (!ContainsKey(m_KeyValuePairList[deviceTierIndex].Key))
                {
                    Add(m_KeyValuePairList[deviceTierIndex].Key, m_KeyValuePairList[deviceTierIndex].Value);
                }
                else
                {
                    // The branch is chosen by the row's position in the list, not by the
                    // dictionary's count; rows at or beyond the tier count go straight to the
                    // warning.
                    if (deviceTierIndex < totalDeviceTierTypes)
                    {
                        bool couldAccessToAllEntries = false;

                        // Scans from the lowest tier value upward, so a duplicate takes the
                        // smallest unused value.
                        for (int i = 0; i < totalDeviceTierTypes; i++)
                        {
                            if (!ContainsKey((TieredOptimizationHelper.eDeviceClass)i))
                            {
                                // Writes the new key back into the serialized row so the list and
                                // the dictionary agree.
                                m_KeyValuePairList[deviceTierIndex].Key = (TieredOptimizationHelper.eDeviceClass)i;
                                Add(m_KeyValuePairList[deviceTierIndex].Key, m_KeyValuePairList[deviceTierIndex].Value);
                                couldAccessToAllEntries = true;
                                break;
                            }
                        }

                        // Reached when every cast value from 0 to count-1 is already a key; the
                        // row stays in the list but is not added.
                        if (!couldAccessToAllEntries)
                        {
                            Debug.LogError("Could not add " + m_KeyValuePairList[deviceTierIndex] + ", entry already exists in dictionary.");
                        }
                    }
                    else
                    {
                        // The duplicate row is left in m_KeyValuePairList and skipped in the
                        // dictionary.
                        Debug.LogWarning("Dictionary is full. It can only contain " + totalDeviceTierTypes + " entries.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entry for deviceClass, falling back to the tier that GetNextBestDeviceClass
        /// picks from the keys present.
        /// </summary>
        public sFrequencyValues GetFrequencyValues(TieredOptimizationHelper.eDeviceClass deviceClass)
        {
            // An empty dictionary skips the fallback lookup, since there would be no key to pick.
            if (Count > 0)
            {
                // If dictionary contains the device class, return appropriate value
                if (ContainsKey(deviceClass))
                {
                    return this[deviceClass];
                }

                // Otherwise, iterate downwards to find a device class in the dictionary
                // to use
                return this[TieredOptimizationHelper.GetNextBestDeviceClass(ReadonlyKeys, deviceClass)];
            }

            // With no entries the caller gets zero probability and zero cycles from the struct
            // default.
            return default(sFrequencyValues);
        }
    }

    // Allows setting different values per device tier
    [System.Serializable]
    public class OptimizedFloatValue : Utilities.SerializableKeyValuePair<TieredOptimizationHelper.eDeviceClass, float>{}
    /// <summary>
    /// Same layout and rebuild rules as OptimizedFrequencies, with a float value per tier.
    /// </summary>
    [System.Serializable]
    public class OptimizedFloatValues : Utilities.EditableSerializableDictionary<TieredOptimizationHelper.eDeviceClass, float, OptimizedFloatValue>
    {
        protected System.Collections.Generic.IList<TieredOptimizationHelper.eDeviceClass> ReadonlyKeys
        {
            get
            {
                return new System.Collections.Generic.List<TieredOptimizationHelper.eDeviceClass>(Keys).AsReadOnly();
            }
        }

        /// <summary>
        /// Identical to OptimizedFrequencies.OnAfterDeserialize: a repeated key takes the first
        /// unused tier while the row index is below the tier count; otherwise a warning is logged
        /// and the row is skipped.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            Clear();

            int totalDeviceTierTypes = System.Enum.GetNames(typeof(TieredOptimizationHelper.eDeviceClass)).Length;

            for (int deviceTierIndex = 0; deviceTierIndex < m_KeyValuePairList.Count; deviceTierIndex++)
            {
                if (!ContainsKey(m_KeyValuePairList[deviceTierIndex].Key))
                {
                    Add(m_KeyValuePairList[deviceTierIndex].Key, m_KeyValuePairList[deviceTierIndex].Value);
                }
                else
                {
                    if (deviceTierIndex < totalDeviceTierTypes)
                    {
                        bool couldAccessToAllEntries = false;

                        for (int i = 0; i < totalDeviceTierTypes; i++)
                        {
                            if (!ContainsKey((TieredOptimizationHelper.eDeviceClass)i))
                            {
                                m_KeyValuePairList[deviceTierIndex].Key = (TieredOptimizationHelper.eDeviceClass)i;
                                Add(m_KeyValuePairList[deviceTierIndex].Key, m_KeyValuePairList[deviceTierIndex].Value);
                                couldAccessToAllEntries = true;
                                break;
                            }
                        }

                        if (!couldAccessToAllEntries)
                        {
                            Debug.LogError("Could not add " + m_KeyValuePairList[deviceTierIndex] + ", entry already exists in dictionary.");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Dictionary is full. It can only contain " + totalDeviceTierTypes + " entries.");
                    }
                }
            }
        }

        /// <summary>
        /// Tries the exact tier first, then the GetNextBestDeviceClass fallback, the same as
        /// GetFrequencyValues.
        /// </summary>
        public float GetFloatValue(TieredOptimizationHelper.eDeviceClass deviceClass)
        {
            if (Count > 0)
            {
                // If dictionary contains the device class, return appropriate value
                if (ContainsKey(deviceClass))
                {
                    return this[deviceClass];
                }

                // Otherwise, iterate downwards to find a device class in the dictionary
                // to use
                return this[TieredOptimizationHelper.GetNextBestDeviceClass(ReadonlyKeys, deviceClass)];
            }

            // An empty dictionary yields 0, which callers cannot tell apart from a stored 0.
            return 0f;
        }
    }

    // Allows setting different particle systems per device tier
    [System.Serializable]
    public class OptimizedParticleSystem : Utilities.SerializableKeyValuePair<TieredOptimizationHelper.eDeviceClass, ParticleSystem>{}
    /// <summary>
    /// Same rebuild and lookup rules as the other two dictionaries, holding a ParticleSystem
    /// reference per tier.
    /// </summary>
    [System.Serializable]
    public class OptimizedParticleSystems : Utilities.EditableSerializableDictionary<TieredOptimizationHelper.eDeviceClass, ParticleSystem, OptimizedParticleSystem>
    {
        protected System.Collections.Generic.IList<TieredOptimizationHelper.eDeviceClass> ReadonlyKeys
        {
            get
            {
                return new System.Collections.Generic.List<TieredOptimizationHelper.eDeviceClass>(Keys).AsReadOnly();
            }
        }

        /// <summary>
        /// Same duplicate-key handling as OptimizedFrequencies.OnAfterDeserialize; a reassigned row
        /// keeps its ParticleSystem and only its tier changes.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            Clear();

            int totalDeviceTierTypes = System.Enum.GetNames(typeof(TieredOptimizationHelper.eDeviceClass)).Length;

            for (int deviceTierIndex = 0; deviceTierIndex < m_KeyValuePairList.Count; deviceTierIndex++)
            {
                if (!ContainsKey(m_KeyValuePairList[deviceTierIndex].Key))
                {
                    Add(m_KeyValuePairList[deviceTierIndex].Key, m_KeyValuePairList[deviceTierIndex].Value);
                }
                else
                {
                    if (deviceTierIndex < totalDeviceTierTypes)
                    {
                        bool couldAccessToAllEntries = false;

                        for (int i = 0; i < totalDeviceTierTypes; i++)
                        {
                            if (!ContainsKey((TieredOptimizationHelper.eDeviceClass)i))
                            {
                                m_KeyValuePairList[deviceTierIndex].Key = (TieredOptimizationHelper.eDeviceClass)i;
                                Add(m_KeyValuePairList[deviceTierIndex].Key, m_KeyValuePairList[deviceTierIndex].Value);
                                couldAccessToAllEntries = true;
                                break;
                            }
                        }

                        if (!couldAccessToAllEntries)
                        {
                            Debug.LogError("Could not add " + m_KeyValuePairList[deviceTierIndex] + ", entry already exists in dictionary.");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Dictionary is full. It can only contain " + totalDeviceTierTypes + " entries.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tier's ParticleSystem, or the fallback tier's; the stored reference can
        /// itself be null if the row has none assigned.
        /// </summary>
        public ParticleSystem GetParticleSystem(TieredOptimizationHelper.eDeviceClass deviceClass)
        {
            if (Count > 0)
            {
                // If dictionary contains the device class, return appropriate value
                if (ContainsKey(deviceClass))
                {
                    return this[deviceClass];
                }

                // Otherwise, iterate downwards to find a device class in the dictionary
                // to use
                return this[TieredOptimizationHelper.GetNextBestDeviceClass(ReadonlyKeys, deviceClass)];
            }

            // Returned when the dictionary is empty, so callers must handle null either way.
            return null;
        }
    }
}
