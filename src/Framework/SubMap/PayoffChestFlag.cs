/*
 * Animates the payoff flag between two serialized anchors with iTween. Showing moves it down onto
 * the bottom anchor and hiding moves it up to the top anchor, each over half a second.
 */
using UnityEngine;
using System.Collections;

public class PayoffChestFlag : ChestFlag 
{
	#region Serialized

	[SerializeField]
	private Transform m_TopTransform = default(Transform);
	
	[SerializeField]
	private Transform m_BottomTransform = default(Transform);	

	#endregion

	public override void Show (bool immediate = false)
    {
        //Flag flies onto the chest
        Hashtable itweenParams = new Hashtable();
        // The anchor's world position is copied when the tween starts, so moving the anchor later
        // does not redirect a running tween.
        itweenParams.Add("position", m_BottomTransform.position);
        itweenParams.Add("time", 0.5f);
        itweenParams.Add("easetype", iTween.EaseType.easeInQuint);

        iTween.MoveTo(this.gameObject, itweenParams);
    }

    public override void Hide (bool immediate = false)
    {
        //Flag flies up off the screen
        Hashtable itweenParams = new Hashtable();
        itweenParams.Add("position", m_TopTransform.position);
        itweenParams.Add("time", 0.5f);
        itweenParams.Add("easetype", iTween.EaseType.easeOutQuint);
        
        iTween.MoveTo(this.gameObject, itweenParams);
    }
}
