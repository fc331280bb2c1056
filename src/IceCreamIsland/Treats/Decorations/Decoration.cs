/*
 * A pressable decoration button. When pressed, it runs the base UIButton handling and then plays
 * its own sound effect. It also exposes its identifier, which the inspector stores as a string, as
 * an eDecorationId.
 */
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

public class Decoration : UIButton {
	//=====================================================================
	// Constants
	//=====================================================================
	protected static readonly Vector3 HIDDEN_POSITION = new Vector3(0.0f, 3000.0f, 0.0f);

	//=====================================================================
	// Properties
	//=====================================================================
	[TypeSafeEnum(typeof(eDecorationId))][SerializeField][Header("Decoration")] private STRING m_DecorationId;

	/// <summary>
	/// The clip handed to AudioManager on every press.
	/// </summary>
	[SerializeField] private AudioClip m_DecorationSFX;
	
	//=====================================================================
	// UIButton Interface
	//=====================================================================
	public override void OnButtonFire() {
		// The base press handling runs before the sound is played.
		base.OnButtonFire();
		AudioManager.Instance.PlaySFX(m_DecorationSFX);
	}

	//=====================================================================
	// Accessors
	//=====================================================================
	public eDecorationId DecorationId { get { return (eDecorationId)m_DecorationId; } }
}
