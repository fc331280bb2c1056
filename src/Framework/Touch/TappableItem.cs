/*
 * Turns touch callbacks into one overridable tap hook, fired on finger-down or, for finger-up,
 * only when the release point lies over the collider.
 */
using UnityEngine;

public class TappableItem : TouchableItem {

	public enum eTapType{
		ON_FINGER_DOWN,
		ON_FINGER_UP
	}

	[SerializeField]
	protected eTapType m_Type;
	
	public override bool OnTouchBegan(TouchEvent evt) {
		if (m_Type == eTapType.ON_FINGER_DOWN) {
			OnTap(evt);
		}

		return base.OnTouchBegan(evt);
	}

	public override void OnTouchEnded(TouchEvent evt) {

		if (m_Type == eTapType.ON_FINGER_UP) {
			Vector3 touchPos = CameraManager.Instance.MainCamera.ScreenToWorldPoint((Vector3)evt.position);
			Bounds colliderBounds = m_Collider.bounds;

			// Check that this touch happened on top of the collider
			if (colliderBounds.Contains(new Vector3(touchPos.x, touchPos.y, this.transform.position.z))) {
				OnTap(evt);
			}
		}

		base.OnTouchEnded(evt);
	}

	/// <summary>
	/// Empty by default; subclasses override it.
	/// </summary>
	protected virtual void OnTap(TouchEvent evt) {
		
	}
}
