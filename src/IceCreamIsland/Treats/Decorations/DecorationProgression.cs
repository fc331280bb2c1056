/*
 * Links a Decoration on the same GameObject to truck item progression. The item id is the
 * decoration id, and locking or unlocking first runs the base behaviour and then disables or
 * enables the decoration button.
 */
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

[RequireComponent(typeof(Decoration))]
public class DecorationProgression : TruckItemProgression {
	//===================================================
	// Variables
	//===================================================
	private Decoration m_Decoration;
	
	//===================================================
	// TruckItemProgression Interface
	//===================================================
	public override STRING ItemId { get { return DecorationId; } }
	
	public eDecorationId DecorationId { get { return this.Decoration.DecorationId; } }
	/// <summary>
	/// Fetched with GetComponent on first use and cached. RequireComponent keeps a Decoration on
	/// the object.
	/// </summary>
	public Decoration Decoration {
		get {
			if(m_Decoration == null) {
				m_Decoration = GetComponent<Decoration>();
			}
			return m_Decoration;
		}
	}

	/// <summary>
	/// The button is disabled only after the base lock runs.
	/// </summary>
	public override void LockItem() {
		base.LockItem();
		this.Decoration.SetEnabled(false);
	}

	public override void UnlockItem() {
		base.UnlockItem();
		this.Decoration.SetEnabled(true);
	}
}
