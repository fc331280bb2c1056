/*
 * Sets the icon to a fixed scale while the button is held, and puts back the scale cached at Start
 * on release, fire or cancel; each override then calls the base button.
 */
using UnityEngine;
using TMPro;

public class ScaleIconUIButton : UIButton {
	protected Vector3 m_IconObjectInitialScale;
	[SerializeField]
	protected Vector3 m_IconScaleTo = Vector3.one;

	//MonoBehaviour methods
	protected override void Start(){
		if(m_IconObject != null){
			// Cached before base.Start so every restore returns to the scale the icon had in the
			// scene.
			m_IconObjectInitialScale = m_IconObject.transform.localScale;
		}
		base.Start();
	}
	
	//UIButton methods
	public override bool OnButtonDown() {
		if(m_IconObject != null){
			// This is an absolute scale, not a multiple of the initial one.
			m_IconObject.transform.localScale = m_IconScaleTo;
		}

		return base.OnButtonDown();
	}

	public override void OnButtonUp() {
		if(m_IconObject != null){
			m_IconObject.transform.localScale = m_IconObjectInitialScale;
		}

		base.OnButtonUp();
	}

	public override void OnButtonFire() {
		if(m_IconObject != null){
			m_IconObject.transform.localScale = m_IconObjectInitialScale;
		}
		base.OnButtonFire();
	}

	public override void OnButtonCancel() {
		if(m_IconObject != null){
			m_IconObject.transform.localScale = m_IconObjectInitialScale;
		}
		base.OnButtonCancel();
	}
}
