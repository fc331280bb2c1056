/*
 * Shows every prop in the group in one of three states, decided by comparing the current monument
 * number with this group's reveal number. Each prop reports back through FinishedReveal, and once
 * all of them have, the group's single callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of monuments (or monument decorations) that reveal at the same time in the world map.
/// </summary>
public class WorldMapEvolutionPropGroup : MonoBehaviour
{
    [Serializable]
    public class AreaGroup
    {
        [TypeSafeEnum(typeof(eCharacterId))]
        public string m_CharacterId;
        public Transform m_GroupAnchor;
    }

    [SerializeField]
    protected int m_MonumentRevealNumber;

    protected int m_NumberOfRevealsCompleted = 0;
    protected Action m_OnDone;

    [SerializeField] protected List<WorldMapEvolutionProp> m_Props = new List<WorldMapEvolutionProp>();

    public void Show(int monumentNum, bool reveal, Action onDone = null)
    {
        if (m_Props.Count < 1)
        {
            // With no props, FinishedReveal would never be called, so onDone runs here directly.
            if (onDone != null)
            {
                onDone();
            }
            return;
        }

        m_OnDone = onDone;

        for (int j = 0; j < m_Props.Count; j++)
        {
            // For example, with a reveal number of 3: monument 2 gives the first state, 3 with
            // reveal set animates, and 3 without reveal or any higher number gives the second
            // state.
            if (monumentNum < m_MonumentRevealNumber)
            {
                m_Props[j].ShowFirstState(FinishedReveal);
            }
            else if (monumentNum == m_MonumentRevealNumber && reveal)
            {
                m_Props[j].Reveal(FinishedReveal);
            }
            else
            {
                m_Props[j].ShowSecondState(FinishedReveal);
            }
        }
    }

    protected void FinishedReveal()
    {
        m_NumberOfRevealsCompleted++;
        // The counter is reset after the last prop reports, so the group can be shown again.
        if (m_NumberOfRevealsCompleted == m_Props.Count)
        {
            if (m_OnDone != null)
            {
                m_OnDone();
                m_OnDone = null;
            }
            m_NumberOfRevealsCompleted = 0;
        }
    }
}
