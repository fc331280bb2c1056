using System;
using System.Collections.Generic;

/// <summary>
/// One pack of the pack catalogue (Resources/Data/PackDefinition.json): its name (also the name of the store
/// product that sells it), whether it is free, the items it holds and the other packs buying it unlocks.
/// </summary>
[Serializable]
public class PackDefinitionData
{
	#region Serialized fields

	/// <summary>The pack name, e.g. "StrawberryTruck".</summary>
	public string Name = string.Empty;

	/// <summary>Whether the pack is given for free.</summary>
	public bool IsFree = false;

	/// <summary>The items of the pack, e.g. "StrawberryUpgrade".</summary>
	public List<string> Items = new List<string>();

	/// <summary>The packs that buying this pack unlocks too (e.g. "UnlockAll").</summary>
	public List<string> Unlocks = new List<string>();

	#endregion

	/// <summary>
	/// The pack name.
	/// </summary>
	public override string ToString()
	{
		return Name;
	}
}
