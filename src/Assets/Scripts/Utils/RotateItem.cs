/*
 * Spins the object every frame by adding the same time-scaled angle to each Euler axis that is not
 * locked.
 */
using UnityEngine;

public class RotateItem : MonoBehaviour {

	[SerializeField]
	private float m_RotationSpeed;

	[SerializeField]
	private bool m_LockX = false;

	[SerializeField]
	private bool m_LockY = false;

	[SerializeField]
	private bool m_LockZ = false;

	void Update(){
		// Speed times frame time keeps the spin rate independent of frame rate.
		float rotateAmount = m_RotationSpeed * Time.deltaTime;

		transform.eulerAngles += new Vector3(((m_LockX) ? 0 : rotateAmount),((m_LockY) ? 0f : rotateAmount),((m_LockZ) ? 0f : rotateAmount));

	}
}
