/*
 * Pairs a truck direction with a string as a concrete, serializable key-value type.
 */
using UnityEngine;

[System.Serializable]
public class TruckDirectionStringPair : Utilities.SerializableKeyValuePair<SubMapTruck.eDirection, string>
{
}
