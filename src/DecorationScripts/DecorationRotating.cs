/*
 * Plays an iTween rotation punch of m_ScalePunchAmount degrees around z on m_RootVisualGameobject
 * when pressed. OnRotateFinished clears the busy flag when iTween reports completion.
 */
using UnityEngine;
using System.Collections;

public class DecorationRotating : DecorationNonAnimated
{
    #region Fields
    protected bool m_IsAnimating = false;

    [SerializeField]
    protected float m_ScalePunchAmount = 10.0f;
    [SerializeField]
    protected float m_Duration = 3.0f;
    #endregion

    #region Methods
    public override bool OnButtonDown()
    {
        if (base.OnButtonDown())
        {
            // The press returns true whenever the base class accepts it, even when no new rotation
            // starts.
            if (!m_IsAnimating)
            {
                Animate();
            }
            return true;
        }
        return false;
    }
    private void Animate()
    {
        m_IsAnimating = true;

        Hashtable args = new Hashtable();
        args.Add("z", m_ScalePunchAmount);
        args.Add("time", m_Duration);
        args.Add("easetype", iTween.EaseType.linear);

        args.Add("oncomplete", "OnRotateFinished");
        args.Add("oncompletetarget", gameObject);

        iTween.PunchRotation(m_RootVisualGameobject, args);
    }
    private void OnRotateFinished()
    {
        m_IsAnimating = false;
    }
    #endregion
}
