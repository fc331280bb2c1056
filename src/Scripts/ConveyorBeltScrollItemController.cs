/*
 * Drives a conveyor belt of plate items on top of the generic scroll controller. Start gives every
 * plate its index in the shared component list, and the properties and the closest-plate search
 * all scan that same list. The closest edible plate to the center point can be returned and
 * optionally scrolled to, with the belt sound played. A touch turns item snapping off, and a touch
 * that ends without scrolling resumes the belt's auto scroll. Auto-scroll calls only take effect
 * when the scroll behaviour is a ConveyorBeltBehaviour.
 */
using UnityEngine;

/// <summary>
/// Scroll item controller class used specifically for the conveyor belt to handle states.
/// </summary>
public class ConveyorBeltScrollItemController : ScrollItemController
{
    #region Unity Inspector Variables

    [Header("SFX")]
    [SerializeField]
    protected AudioClip m_BeltScrollSFX = null;

    #endregion

    #region Properties

    /// <summary>
    /// True as soon as one plate has its slot filled. Components that aren't plates are skipped, so
    /// an empty list or one with no plates gives false.
    /// </summary>
    public bool AreAnyPlatesFilled
    {
        get
        {
            PlateScrollDataItem item = null;

            for (int i = 0; i < m_ScrollData.ComponentList.Count; i++)
            {
                item = m_ScrollData.ComponentList[i] as PlateScrollDataItem;
                if (item != null && item.IsSlotFilled)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns false at the first plate that isn't edible and ignores non-plate entries, so a list
    /// with no plates yields true.
    /// </summary>
    public bool AreAllPlatesFilled
    {
        get
        {
            PlateScrollDataItem item = null;

            for (int i = 0; i < m_ScrollData.ComponentList.Count; i++)
            {
                item = m_ScrollData.ComponentList[i] as PlateScrollDataItem;
                if (item != null && !item.IsEdible)
                {
                    return false;
                }
            }

            return true;
        }
    }

    #endregion

    #region ScrollItemController Overrides

    protected override void Start()
    {
        base.Start();

        PlateScrollDataItem item = null;

        for (int i = 0; i < m_ScrollData.ComponentList.Count; i++)
        {
            item = m_ScrollData.ComponentList[i] as PlateScrollDataItem;
            if (item != null)
            {
                // The plate's index matches its position in the component list, which is the index
                // later passed to ScrollTo.
                item.Initialize(i);
            }
        }
    }

    #endregion

    #region Class API

    /// <summary>
    /// Compares only horizontal distance to the center point. The strict less-than keeps the
    /// earlier index on ties, so plates 2 units left and 2 units right of center pick the lower
    /// index.
    /// </summary>
    public PlateScrollDataItem GetClosestFilledPlateToCenter(bool scrollTo)
    {
        PlateScrollDataItem item = null;

        float minDDistance = float.MaxValue;
        int dataItemIndex = -1;

        for (int i = 0; i < m_ScrollData.ComponentList.Count; i++)
        {
            item = m_ScrollData.ComponentList[i] as PlateScrollDataItem;
            if (item != null && item.IsEdible)
            {
                if (Mathf.Abs(item.m_ToBeDisplayed.transform.position.x - m_CenterPoint.position.x) < minDDistance)
                {
                    minDDistance = Mathf.Abs(item.m_ToBeDisplayed.transform.position.x - m_CenterPoint.position.x);
                    dataItemIndex = i;
                }
            }
        }

        // With no edible plate the index stays -1, so null is returned.
        item = null;
        if (dataItemIndex >= 0 && dataItemIndex < m_ScrollData.ComponentList.Count)
        {
            item = m_ScrollData.ComponentList[dataItemIndex] as PlateScrollDataItem;
            if (scrollTo && item != null && item.IsEdible)
            {
                PlayBeltSFX();
                ScrollTo(m_ScrollVelocity, dataItemIndex, true, false);
            }
        }

        return item;
    }

    #endregion

    #region Scrolling and snapping, both MouseAndTouchScrollHandler overrides also the items

    public override void ScrollTo(float velocity, int index, bool scrollToClosest = true, bool ignoreCurrentIndex = false)
    {
        // After the base scroll starts, a belt behaviour is switched back to auto scrolling.
        base.ScrollTo(velocity, index, scrollToClosest, ignoreCurrentIndex);
        if (m_ScrollBehaviour is ConveyorBeltBehaviour)
        {
            ((ConveyorBeltBehaviour)m_ScrollBehaviour).SetAutoScroll();
        }
    }

    public override bool OnTouchStart(ScrollTouchController touchCtrl)
    {
        // Snapping stays off while a finger is on the belt.
        m_SnapItems = false;

        return base.OnTouchStart(touchCtrl);
    }

    public override void OnTouchEnd(ScrollTouchController touchCtrl)
    {
        base.OnTouchEnd(touchCtrl);
        // A touch that ended as a drag scroll doesn't resume auto scroll here; any other touch
        // sub-state does.
        if (touchCtrl.TouchSubState != ScrollTouchController.TouchSubStates.TouchScroll)
        {
            ResumeAutoScroll();
        }

        // Once any plate is filled, the hand hint reminder is stopped.
        if (AreAnyPlatesFilled)
        {
            SingletonComponent<HintManager>.Instance.StopReminder(HintManager.eReminderType.HAND_HINTS);
        }
    }

    #endregion

    #region Misc

    /// <summary>
    /// This does nothing when the behaviour is of another type, and so does ResumeAutoScroll.
    /// </summary>
    public void PauseAutoScroll()
    {
        if (m_ScrollBehaviour is ConveyorBeltBehaviour)
        {
            ((ConveyorBeltBehaviour)m_ScrollBehaviour).PauseIdleScroll();
        }
    }

    public void ResumeAutoScroll()
    {
        if (m_ScrollBehaviour is ConveyorBeltBehaviour)
        {
            ((ConveyorBeltBehaviour)m_ScrollBehaviour).ResumeAutoScroll();
        }
    }

    public void PlayBeltSFX()
    {
        AudioManager.Instance.PlaySFX("SSCICI_Lab_Belt", false, 0f, 1f);
    }

    #endregion
}
