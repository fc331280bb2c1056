/*
 * Parents a ConfirmationButton under this anchor's transform, takes it over from any previous
 * anchor, and caps its world height.
 */
using UnityEngine;

[System.Serializable]
public class ConfirmationButtonAnchor : MonoBehaviour
{
	private const float MAX_BUTTON_HEIGHT = 90.0f;
	
	[SerializeField]
	protected Transform m_Anchor;
	public Transform Anchor { get { return m_Anchor; } }

	protected ConfirmationButton m_Button;
	public ConfirmationButton Button { get { return m_Button; } }
	
	public void AnchorButton(ConfirmationButton button)
	{
		// Clears the old anchor's reference so that it no longer points at this button.
		if(button.CurrentAnchor != null)
			button.CurrentAnchor.UnAnchorButton();
		
		m_Button = button;
		m_Button.transform.parent = m_Anchor;
		m_Button.transform.localPosition = Vector3.zero;
		m_Button.CurrentAnchor = this;
		
		// Runs after reparenting, so it caps the world y that the anchor produces and keeps x and
		// z.
		if(m_Button.transform.position.y > MAX_BUTTON_HEIGHT)
			m_Button.transform.position = new Vector3(m_Button.transform.position.x, MAX_BUTTON_HEIGHT, m_Button.transform.position.z);
	}
	
	public void UnAnchorButton()
	{
		m_Button = null;
	}
	
}
