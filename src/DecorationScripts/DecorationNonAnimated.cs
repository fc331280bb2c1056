/*
 * Shows or hides the root visual to match the enabled state; without a root, only the base
 * behavior applies.
 */
using UnityEngine;

public class DecorationNonAnimated : Decoration
{
    [SerializeField]
    protected GameObject m_RootVisualGameobject = default;

    public override void SetEnabled(bool isEnabled)
    {
        base.SetEnabled(isEnabled);

        if (m_RootVisualGameobject != null)
        {
            if (isEnabled)
            {
                m_RootVisualGameobject.SetActive(true);
            }
            else
            {
                m_RootVisualGameobject.SetActive(false);
            }
        }
    }

}
