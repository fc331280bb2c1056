/*
 * Gives each configured object a position punch through iTween when the decoration is pressed, and
 * ignores presses until every punch has finished. iTween calls OnTweenDone on this GameObject once
 * per tween. When the count reaches the list size, the busy flag and the counter reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecorationBalloons : DecorationNonAnimated
{
    #region Fields
    protected bool m_IsTweenig;
    /// <summary>
    /// Counts finished tweens in the current run. It is compared against m_Objects.Count.
    /// </summary>
    protected int m_FinishedItweens;

    [SerializeField]
    protected List<TweeningObject> m_Objects = new List<TweeningObject>();
    #endregion

    #region Methods
    public override bool OnButtonDown()
    {
        // Only a press accepted by the base class, and made while no run is active, starts the
        // punches.
        if (base.OnButtonDown() && !m_IsTweenig)
        {
            MoveObjects();
            return true;
        }
        return false;
    }
    private void MoveObjects()
    {
        m_IsTweenig = true;

        for (int i = 0; i < m_Objects.Count; i++)
        {
            Hashtable args = new Hashtable();
            args.Add("amount", m_Objects[i].m_PunchAmount);
            args.Add("time", m_Objects[i].m_Time);
            args.Add("easetype", iTween.EaseType.easeInOutCubic);

            // iTween sends this message by name to oncompletetarget when the tween ends.
            args.Add("oncomplete", "OnTweenDone");
            args.Add("oncompletetarget", gameObject);

            iTween.PunchPosition(m_Objects[i].m_Item, args);
        }
    }
    private void OnTweenDone()
    {
        m_FinishedItweens++;

        if(m_FinishedItweens >= m_Objects.Count)
        {
            m_IsTweenig = false;
            m_FinishedItweens = 0;
        }
    }
    #endregion

    #region SubClasses
    [System.Serializable]
    public class TweeningObject
    {
        public GameObject m_Item;
        public Vector3 m_PunchAmount;
        public float m_Time;
    }
    #endregion
}
