/*
 * Switches between two sets of GameObjects. With isUpgraded true, the upgraded set is activated
 * and the standard set deactivated, and false does the reverse.
 */
using System.Collections.Generic;
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

public class TruckUpgradeBehaviour : MonoBehaviour {
	//===================================================
	// Properties
	//===================================================
	[SerializeField] private List<GameObject> m_Standard = new List<GameObject>();
	[SerializeField] private List<GameObject> m_Upgraded = new List<GameObject>();
	
	//===================================================
	// Methods
	//===================================================
	public void Initialize(BOOL isUpgraded) {
		// Both lists are set on every call, so calling again with the other value flips them. An
		// object listed in both sets ends in the upgraded list's state, because that list runs
		// second.
		m_Standard.ForEach(x => x.SetActive(!isUpgraded));
		m_Upgraded.ForEach(x => x.SetActive(isUpgraded));
	}
}
