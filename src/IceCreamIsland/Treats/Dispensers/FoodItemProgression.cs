/*
 * Links a Dispenser on the same GameObject to truck item progression. The item id is the food item
 * that the dispenser dispenses, and locking or unlocking first runs the base behaviour and then
 * disables or enables the dispenser.
 */
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

[RequireComponent(typeof(Dispenser))]
public class FoodItemProgression : TruckItemProgression {
	//===================================================
	// Variables
	//===================================================
	private Dispenser m_Dispenser;
	
	//===================================================
	// TruckItemProgression Interface
	//===================================================
	public override STRING ItemId { get { return FoodItemId; } }
	
	/// <summary>
	/// Goes through Dispenser.ItemToDispense on every read, so it follows any change to the
	/// dispensed item.
	/// </summary>
	public eFoodItemId FoodItemId { get { return this.Dispenser.ItemToDispense.FoodItemId; } }
	/// <summary>
	/// Fetched with GetComponent on first use and cached. RequireComponent keeps a Dispenser on the
	/// object.
	/// </summary>
	public Dispenser Dispenser {
		get {
			if(m_Dispenser == null) {
				m_Dispenser = GetComponent<Dispenser>();
			}
			return m_Dispenser;
		}
	}

	public override void LockItem() {
		base.LockItem();
		this.Dispenser.Disable();
	}

	public override void UnlockItem() {
		base.UnlockItem();
		this.Dispenser.Enable();
	}
}
