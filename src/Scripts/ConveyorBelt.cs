using System;

using UnityEngine;

/// <summary>
/// Controls the conveyor belt visuals and behaviour.
/// </summary>
public class ConveyorBelt : MonoBehaviour
{
    #region Members

    #region Delegates / Events

    private Action m_OnAllPlatesFilled = null;

    /// <summary>
    /// Gets triggered when all plates are filled.
    /// </summary>
    public event Action OnAllPlatesFilled
    {
        add
        {
            // Removing before adding means a handler subscribed twice is still called only once.
            m_OnAllPlatesFilled -= value;
            m_OnAllPlatesFilled += value;
        }
        remove
        {
            m_OnAllPlatesFilled -= value;
        }
    }

    private Action m_OnItemSlotted = null;

    /// <summary>
    /// Gets triggered when item is slotted.
    /// </summary>
    public event Action OnItemSlotted
    {
        add
        {
            // Same one-registration rule as OnAllPlatesFilled.
            m_OnItemSlotted -= value;
            m_OnItemSlotted += value;
        }
        remove
        {
            m_OnItemSlotted -= value;
        }
    }

    #endregion

    #region Limits

    /// <summary>
    /// The left limit of the conveyor belt.
    /// </summary>
    [SerializeField]
    private Transform m_LeftLimit = null;

    /// <summary>
    /// The right limit of the conveyor belt.
    /// </summary>
    [SerializeField]
    private Transform m_RightLimit = null;

    #endregion

    #region Gears

    /// <summary>
    /// The duplication distance between the gears.
    /// </summary>
    [SerializeField]
    [Header("Gears")]
    private float m_DistanceBetweenGears = 0.0f;

    /// <summary>
    /// The reference to the gear object to be duplicated.
    /// </summary>
    [SerializeField]
    private ConveyorBeltGear m_Gear = null;

    /// <summary>
    /// The list of gears duplicated.
    /// </summary>
    private System.Collections.Generic.List<ConveyorBeltGear> m_Gears = new System.Collections.Generic.List<ConveyorBeltGear>();

    #endregion

    #region Lines

    /// <summary>
    /// The duplication distance between the lines.
    /// </summary>
    [Header("Lines")]
    [SerializeField]
    private float m_DistanceBetweenLines = 0.0f;

    /// <summary>
    /// The reference to the line object to be duplicated.
    /// </summary>
    [SerializeField]
    private ConveyorBeltLine m_Line = null;

    /// <summary>
    /// The list of lines duplicated.
    /// </summary>
    private System.Collections.Generic.List<ConveyorBeltLine> m_Lines = new System.Collections.Generic.List<ConveyorBeltLine>();

    #endregion

    #region Scroller

    /// <summary>
    /// The reference to the scroll item controller.
    /// </summary>
    [Header("Scroller")]
    [SerializeField]
    private ConveyorBeltScrollItemController m_ScrollItemController = null;

    /// <summary>
    /// Whether there are any plates that have been slotted.
    /// </summary>
    public bool AreAnyPlatesFilled { get { return m_ScrollItemController.AreAnyPlatesFilled; } }

    /// <summary>
    /// Whether all the plates have been slotted.
    /// </summary>
    public bool AreAllPlatesFilled { get { return m_ScrollItemController.AreAllPlatesFilled; } }

    /// <summary>
    /// The center point's transform.
    /// </summary>
    public Transform CenterPoint { get { return m_ScrollItemController.CenterPoint; } }

    #endregion

    #region Visible Limits

    /// <summary>
    /// The left visible limit of the conveyor belt.
    /// </summary>
    [SerializeField]
    private Transform m_LeftVisibleLimit = null;

    /// <summary>
    /// The right visible limit of the conveyor belt.
    /// </summary>
    [SerializeField]
    private Transform m_RightVisibleLimit = null;

    /// <summary>
    /// Recomputed on every call to GetNumberOfEdiblePlatesOnScreen.
    /// </summary>
    private int m_NumEdiblePlatesOnScreen = 0;

    #endregion

    #region Movement

    private ScrollDataItem m_CurrentSelectedItem = null;

    /// <summary>
    /// The selected item's position from the previous frame, used to measure how far the belt
    /// moved.
    /// </summary>
    private Vector3 m_PreviousSelectedPosition;

    private float m_CurrentMovement = 0.0f;

    #endregion

    #endregion

    #region MonoBehaviour API

    /// <summary>
    /// Updates
    /// </summary>
    private void LateUpdate()
    {
        // While paused, neither the visuals nor the stored position update. The first frame after
        // resuming applies all movement made during the pause in one step.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        UpdateConveyorBelt();
    }

    /// <summary>
    /// Clean up on destroy.
    /// </summary>
    private void OnDestroy()
    {
        PlateScrollDataItem item = null;

        // This mirrors the subscriptions made in Initialize.
        for (int i = 0; i < m_ScrollItemController.ScrollData.ComponentList.Count; i++)
        {
            item = m_ScrollItemController.ScrollData.ComponentList[i] as PlateScrollDataItem;
            if (item != null)
            {
                item.OnFoodItemSlotted -= OnItemSlottedToPlate;
            }
        }
    }

    #endregion

    #region Class API

    /// <summary>
    /// Initializes the conveyor belt: the gears, the lines and the scroller.
    /// </summary>
    public void Initialize()
    {
        // Each call appends new copies to m_Gears and m_Lines.
        DuplicateWithDistance<ConveyorBeltGear>(m_Gear, m_DistanceBetweenGears, ref m_Gears);
        for (int i = 0; i < m_Gears.Count; i++)
        {
            m_Gears[i].Initialize();
        }

        DuplicateWithDistance<ConveyorBeltLine>(m_Line, m_DistanceBetweenLines, ref m_Lines);
        for (int i = 0; i < m_Lines.Count; i++)
        {
            // Lines receive the limits so they can wrap around the span.
            m_Lines[i].Initialize(m_LeftLimit, m_RightLimit);
        }

        PlateScrollDataItem item = null;

        for (int i = 0; i < m_ScrollItemController.ScrollData.ComponentList.Count; i++)
        {
            item = m_ScrollItemController.ScrollData.ComponentList[i] as PlateScrollDataItem;
            if (item != null)
            {
                // Matched by the unsubscribe in OnDestroy.
                item.OnFoodItemSlotted += OnItemSlottedToPlate;
            }
        }

        m_ScrollItemController.SnapItems = true;
        // Starts the scroller snapped to item index 0.
        m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity, 0, true, false);
    }

    /// <summary>
    /// Moves the closest filled plate to the center.
    /// </summary>
    /// <returns>The scroll data item that is the closest to the center.</returns>
    public PlateScrollDataItem MoveClosestFilledPlateToCenter()
    {
        return m_ScrollItemController.GetClosestFilledPlateToCenter(true);
    }

    /// <summary>
    /// Gets the closest edible (filled and can eat this) plate to the center.
    /// Note: this function does not move the item to center.
    /// </summary>
    /// <returns>The scroll data item that is the closest to the center.</returns>
    public PlateScrollDataItem GetClosestEdiblePlateToCenter()
    {
        return m_ScrollItemController.GetClosestFilledPlateToCenter(false);
    }

    public void LockScrolling()
    {
        // Snaps, pauses auto-scroll and blocks user scrolling. ResumeScrolling reverses all three.
        m_ScrollItemController.SnapItems = true;
        m_ScrollItemController.PauseAutoScroll();
        m_ScrollItemController.ScrollBehaviour.IsScrollable = false;
    }

    public void ResumeScrolling()
    {
        m_ScrollItemController.SnapItems = false;
        m_ScrollItemController.ResumeAutoScroll();
        m_ScrollItemController.ScrollBehaviour.IsScrollable = true;
    }

    /// <summary>
    /// Gets the number of edible plates on screen within the visible limits.
    /// </summary>
    /// <returns>The number of edible plates on screen within the visible limits.</returns>
    public int GetNumberOfEdiblePlatesOnScreen()
    {
        PlateScrollDataItem item = null;

        m_NumEdiblePlatesOnScreen = 0;

        for (int i = 0; i < m_ScrollItemController.ScrollData.ComponentList.Count; i++)
        {
            item = m_ScrollItemController.ScrollData.ComponentList[i] as PlateScrollDataItem;
            if (item != null && item.IsEdible)
            {
                // Both bounds are strict, so a plate exactly on a visible limit is not counted.
                if (item.m_ToBeDisplayed.transform.position.x > m_LeftVisibleLimit.transform.position.x)
                {
                    if (item.m_ToBeDisplayed.transform.position.x < m_RightVisibleLimit.transform.position.x)
                    {
                        ++m_NumEdiblePlatesOnScreen;
                    }
                }
            }
        }

        return m_NumEdiblePlatesOnScreen;
    }

    #endregion

    #region Duplication methods

    /// <summary>
    /// Duplicate objects with a set distance between them in the scene.
    /// </summary>
    /// <typeparam name="T">The type of component to duplicate.</typeparam>
    /// <param name="baseObject">The base object to use as a basis for duplicating.</param>
    /// <param name="distanceBetweenObjects">The distance between the objects.</param>
    /// <param name="listToUse">The list to use with the objects.</param>
    private void DuplicateWithDistance<T>(T baseObject, float distanceBetweenObjects, ref System.Collections.Generic.List<T> listToUse) where T : UnityEngine.MonoBehaviour
    {
        // If the right limit is not to the right of the left one, nothing is duplicated and the
        // base object stays active.
        float totalDistance = m_RightLimit.position.x - m_LeftLimit.position.x;

        if (totalDistance > 0)
        {
            // We will duplicate so that from one end to the other there is an object so first we get the
            // initial position at the left limit
            Vector3 position = baseObject.transform.position;

            int numDuplicates = 0;
            T duplicate = null;

            // The spacing must be positive and shorter than the span. Otherwise the list is
            // unchanged and the base object stays active.
            if (distanceBetweenObjects > 0.0f && distanceBetweenObjects < totalDistance)
            {
                // Then for each item from the left end to the right end we instantiate an item and move
                // it by the distance between them and check for the end
                do
                {
                    duplicate = null;

                    // For example, with left -5, right 5 and spacing 2, copies go at -5, -3, -1, 1
                    // and 3. At x = 5 the limit is reached and the loop ends.
                    position.x = m_LeftLimit.position.x + numDuplicates * distanceBetweenObjects;

                    if (position.x < m_RightLimit.position.x)
                    {
                        duplicate = Instantiate(baseObject);
                        // Strips Unity's "(Clone)" suffix so the copies keep the base name.
                        duplicate.name = duplicate.name.Replace("(Clone)", string.Empty);
                        duplicate.transform.parent = baseObject.transform.parent;
                        duplicate.transform.position = position;
                        listToUse.Add(duplicate);
                    }

                    ++numDuplicates;
                }
                while (duplicate != null && duplicate.transform.position.x < m_RightLimit.position.x);

                // Finally we deactivate the base object in the scene
                baseObject.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Movement methods

    /// <summary>
    /// Updates the movement based on the current item and previous position.
    /// </summary>
    private void UpdateConveyorBelt()
    {
        if (m_CurrentSelectedItem != null)
        {
            // Movement is the previous x minus the current x. For example, an item that moved 0.2
            // to the left gives +0.2.
            m_CurrentMovement = m_PreviousSelectedPosition.x - m_CurrentSelectedItem.m_ToBeDisplayed.transform.position.x;

            if (m_CurrentMovement != 0.0f)
            {
                int i;
                for (i = 0; i < m_Gears.Count; i++)
                {
                    m_Gears[i].ApplyMovement(m_CurrentMovement);
                }

                for (i = 0; i < m_Lines.Count; i++)
                {
                    m_Lines[i].ApplyMovement(m_CurrentMovement);
                }
            }
        }

        // The selection is re-read after the movement is applied, so the next delta is measured
        // against whichever item is selected now.
        m_CurrentSelectedItem = m_ScrollItemController.GetSelectedComponent();
        if (m_CurrentSelectedItem != null)
        {
            m_PreviousSelectedPosition = m_CurrentSelectedItem.m_ToBeDisplayed.transform.position;
        }
    }

    #endregion

    #region Callbacks

    private void OnItemSlottedToPlate(PlateScrollDataItem plateDataItem)
    {
        if (plateDataItem != null)
        {
            // Scrolls the belt to the plate that was just filled, then plays the belt sound.
            m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity,
                m_ScrollItemController.GetItemIndexByScrollDataItem(plateDataItem), true, false);

            m_ScrollItemController.PlayBeltSFX();

            if (m_OnItemSlotted != null)
            {
                m_OnItemSlotted();
            }
        }
    }

    #endregion
}
