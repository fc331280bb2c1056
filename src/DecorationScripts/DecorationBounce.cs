/*
 * Plays one iTween scale punch on m_RootVisualGameobject when the decoration is pressed. It blocks
 * further presses until iTween sends OnBounceFinished back to this GameObject.
 */
using UnityEngine;
using System.Collections;

public class DecorationBounce : DecorationNonAnimated
{
    #region Fields
    protected bool m_IsAnimating = false;

    [SerializeField]
    protected Vector3 m_ScalePunchAmount = Vector3.one;
    [SerializeField]
    protected float m_Duration = 3.0f;
    #endregion

    #region Methods
    public override bool OnButtonDown()
    {
        // While a bounce is running, the press returns false even if the base class accepted it.
        if (base.OnButtonDown() && !m_IsAnimating)
        {
            Animate();
            return true;
        }
        return false;
    }
    private void Animate()
    {
        m_IsAnimating = true;

        Hashtable args = new Hashtable();
        args.Add("amount", m_ScalePunchAmount);
        args.Add("time", m_Duration);
        args.Add("easetype", iTween.EaseType.linear);

        // The method name is sent by iTween to this GameObject on completion, which clears
        // m_IsAnimating.
        args.Add("oncomplete", "OnBounceFinished");
        args.Add("oncompletetarget", gameObject);

        iTween.PunchScale(m_RootVisualGameobject, args);
    }
    private void OnBounceFinished()
    {
        m_IsAnimating = false;
    }
    #endregion
}
