/*
 * Shifts the button's icon when disabled. Enabled puts it at its initial local position and
 * disabled at initial plus offset; for example, offset (0,-4,0) lowers it 4 units.
 */
using UnityEngine;

public class LevelUIButton : UIButton {

    [SerializeField]
    protected Vector3 m_IconObjectDisabledOffset = Vector3.zero;

	public override void SetEnabled( bool isEnabled ){
		base.SetEnabled( isEnabled );
        
        if(m_IconObject != null){
            if(m_IsEnabled){
                m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition;
            }else{
                m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition + m_IconObjectDisabledOffset;
            }
        }
	}
    
    public override void OnButtonCancel(){
        base.OnButtonCancel();

        // Reapplies the placement after base cancel handling, so the icon rests where its enabled
        // state puts it.
        if(m_IconObject != null){
            if(m_IsEnabled){
                m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition;
            }else{
                m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition + m_IconObjectDisabledOffset;
            }
        }
    }
}
