/*
 * Destroys any FoodItem dropped onto this station, playing hover and drop animations and a sound.
 * It also runs a one-time guided sequence until that sequence's completion is saved. While the
 * sequence is pending, Update polls every two seconds for a prep station holding a treat that no
 * active request can use; the first such find highlights it with a drag hint toward this station,
 * blocks dispenser touches and fires an event. Dropping an item here or emptying that slot ends
 * the sequence, restores the hint manager, saves completion and sends telemetry. m_CurrentTime is
 * both the poll timer and its switch: a negative value means no polling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelraTia.CyteTec;

public class Trash : Station
{
    /// <summary>
    /// Places the drag hint's end point 50 units below this station's position.
    /// </summary>
    private static readonly Vector3 REMINDER_OFFSET = new Vector3(0, -50, 0);

    public const string SAVE_KEY_TREAT_DISPOSAL_UNIT_FTUX = "TrashFTUXIsCompleted";
    private const float TIME_BETWEEN_INVALID_CHECKS = 2f;

    private const string ANIM_NAME_IDLE = "Idle";
    private const string ANIM_NAME_HOVER_START = "Hover_Anim";
    private const string ANIM_NAME_HOVER_LOOP = "Hover_Loop";
    private const string ANIM_NAME_HOVER_END = "Drop_Anim";

    private bool m_IsFtuxCompleted;
    private bool m_IsFtuxSequenceStarted;
    /// <summary>
    /// Seconds since the last invalid-treat check; any negative value turns the check off, which is
    /// what Awake and StartFTUXSequence do.
    /// </summary>
    private float m_CurrentTime;

    public bool IsEnabled
    {
        get { return m_IsEnabled; }
        set { m_IsEnabled = value; }
    }

    /// <summary>
    /// When false, Update, hovering, drops and drop-zone hints are ignored, and every drop is
    /// refused.
    /// </summary>
    private bool m_IsEnabled = true;
    /// <summary>
    /// Every write saves the flag. Awake sets the backing field instead, so loading the value does
    /// not save it again.
    /// </summary>
    private bool IsFtuxCompleted {
        get
        {
            return m_IsFtuxCompleted;
        }
        set
        {
            m_IsFtuxCompleted = value;
            SaveManager.Instance.Save(SAVE_KEY_TREAT_DISPOSAL_UNIT_FTUX, m_IsFtuxCompleted);
        }
    }

    private IList<Request> m_CurrentRequests;
    private List<PrepStation> m_PrepStations;
    private FoodItemSlot m_InvalidTreatSlot;
    private PelviMex m_Animator;

    private Dictionary<string, AnimationClip> m_AnimationClips;

    /// <summary>
    /// Found on first use, searching inactive children too, then cached.
    /// </summary>
    private PelviMex Animator
    {
        get
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponentInChildren<PelviMex>(true);
            }

            return m_Animator;
        }
    }

    /// <summary>
    /// Builds the clip dictionary on first access; indexing it with a name it lacks throws.
    /// </summary>
    private Dictionary<string, AnimationClip> AnimationClips
    {
        get
        {
            GetAnimationClips();

            return m_AnimationClips;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_IsFtuxCompleted = SaveManager.Instance.Load(SAVE_KEY_TREAT_DISPOSAL_UNIT_FTUX, false);

        if (IsFtuxCompleted)
        {
            // Already finished, so polling stays off for this instance.
            m_CurrentTime = -1f;
        }
        else
        {
            m_CurrentTime = 0f;
        }
    }

    void Update()
    {
        if (!m_IsEnabled)
        {
            return;
        }

        if (m_CurrentTime >= 0)
        {
            m_CurrentTime += Time.deltaTime;

            // Example: at 0.5 s per frame the check runs on the fourth frame, and the timer
            // restarts at zero, dropping any overshoot.
            if (m_CurrentTime >= TIME_BETWEEN_INVALID_CHECKS)
            {
                m_CurrentTime = 0;
                CheckForInvalidTreats();
            }
        }

        // m_InvalidTreatSlot is assigned before the started flag is set, so it is not null here.
        // The slot emptying, for instance because the treat was dragged away, ends the sequence.
        if (m_IsFtuxSequenceStarted && m_InvalidTreatSlot.Item == null)
        {
            FinishFTUXSequence();
        }
    }

    protected override void OnItemVerifyDropAcceptance(DraggableItem item, Action<bool> acceptance)
    {
        // A null callback gets no answer at all.
        if (acceptance != null)
        {
            if (m_IsEnabled == true)
            {
                acceptance.Invoke(IsValidItem(item));
            }
            else
            {
                acceptance.Invoke(false);
            }
        }
    }

    protected override void OnItemHovering(DraggableItem item, bool isHovering)
    {
        if (!m_IsEnabled)
        {
            return;
        }

        base.OnItemHovering(item, isHovering);

        // Hover start plays the start clip once and leaves the loop clip as idle; hover end plays
        // the drop clip and returns idle to the base clip.
        if (isHovering)
        {
            Animator.SetIdleAnimations(new AnimationClip[] { AnimationClips[ANIM_NAME_HOVER_LOOP] });
            Animator.PlayAnimationClip(AnimationClips[ANIM_NAME_HOVER_START], null, true);
        }
        else
        {
            Animator.SetIdleAnimations(new AnimationClip[] { AnimationClips[ANIM_NAME_IDLE] });
            Animator.PlayAnimationClip(AnimationClips[ANIM_NAME_HOVER_END], null, true);
        }
    }

    protected override void OnItemDropped(DraggableItem item)
    {
        if (!m_IsEnabled)
        {
            return;
        }

        base.OnItemDropped(item);

        Animator.SetIdleAnimations(new AnimationClip[] { AnimationClips[ANIM_NAME_IDLE] });
        Animator.PlayAnimationClip(AnimationClips[ANIM_NAME_HOVER_END], null, true);
        AudioManager.Instance.PlaySFX("SSCICI_IG_OderToTrash");
        // The dropped item is destroyed whether or not the guided sequence is running;
        // FinishFTUXSequence does nothing if it is not running.
        item.OnDragEnd(DraggableItem.eDragEndAction.DESTROY);

        FinishFTUXSequence();
    }

    /// <summary>
    /// Only FoodItem instances qualify, so every other draggable item is refused.
    /// </summary>
    protected bool IsValidItem(DraggableItem item)
    {
        return (item is FoodItem);
    }

    /// <summary>
    /// Picks the last prep station whose held treat no active request can use. A station holding a
    /// usable treat with at least one food item cancels the whole check. Example: A invalid and B
    /// usable with two items gives none; A invalid and B usable but empty gives A. With no active
    /// requests nothing happens.
    /// </summary>
    private void CheckForInvalidTreats()
    {
        m_CurrentRequests = HintManager.Instance.ActiveRequests;
        m_PrepStations = HintManager.Instance.GetHintablesOfType<PrepStation>();
        PrepStation invalidPrepStation = null;

        if (m_CurrentRequests != null && m_CurrentRequests.Count > 0 )
        {
            for (int i = 0; i < m_PrepStations.Count; i++)
            {
                if (m_PrepStations[i].TreatSlot.Item != null)
                {
                    if (!CanTreatCompleteRequest(m_PrepStations[i].TreatSlot.Item as TreatContainer))
                    {
                        invalidPrepStation = m_PrepStations[i];
                    }
                    else if ((m_PrepStations[i].TreatSlot.Item as TreatContainer).FoodItems.Count > 0) // If one can fill the request, don't start...
                    {
                        invalidPrepStation = null;
                        break;
                    }
                }
            }

            if (invalidPrepStation != null)
            {
                StartFTUXSequence(invalidPrepStation.TreatSlot);
            }
        }        
    }

    /// <summary>
    /// True when some request is satisfied by the container or returns a missing-items list for it,
    /// even an empty list; false only if no request is satisfied and every one returns null.
    /// </summary>
    private bool CanTreatCompleteRequest(TreatContainer container)
    {
        List<eFoodItemId> itemsNeeded = null;

        for (int i = 0; i < m_CurrentRequests.Count; i++)
        {
            if (m_CurrentRequests[i].IsSatisfiedByTreat(container))
            {
                return true;
            }

            itemsNeeded = m_CurrentRequests[i].GetMissingRequests(container.TreatType, container.FoodItems);
            if (itemsNeeded != null)
            {
                return true;
            }
        }

        return false;
    }

    private void StartFTUXSequence(FoodItemSlot invalidItemSlot)
    {
        // Polling stops here and nothing turns it back on, so the sequence starts at most once per
        // instance.
        m_CurrentTime = -1f;
        m_IsFtuxSequenceStarted = true;
        HintManager.Instance.DisableDispenserTouches();
        HintManager.Instance.IsReminderEnabled = false;
        m_InvalidTreatSlot = invalidItemSlot;
        // The invalid treat is made draggable so it can be carried here.
        invalidItemSlot.Item.IsDraggable = true;
        PlayHint();
        PlayVO();
    }

    private void PlayHint()
    {
        // Draws from the invalid slot's reminder anchor to the point below this station, handing
        // PlayHint itself to ShowDragHint as the callback.
        HintManager.Instance.ShowDragHint(m_InvalidTreatSlot.ReminderAnchor.position, transform.position + REMINDER_OFFSET, PlayHint);
    }

    private void PlayVO()
    {
        GameEvents.Fire(GameEvent.OnInGameTrashFTUX, this);
    }

    private void FinishFTUXSequence()
    {
        // Guarded so that a second call does not save, restore or report again. An example is a
        // drop arriving after Update has already finished the sequence.
        if (m_IsFtuxSequenceStarted)
        {
            m_IsFtuxSequenceStarted = false;
            IsFtuxCompleted = true;
            HintManager.Instance.StopReminder(HintManager.eReminderType.HAND_HINTS);
            HintManager.Instance.IsReminderEnabled = true;
            HintManager.Instance.EnableDispenserTouches();

            Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.TRASH_FTUX_COMPLETED);
        }
    }

    private void GetAnimationClips()
    {
        if (m_AnimationClips == null)
        {
            // The four clip names used in this class are looked up from the Animator only once.
            m_AnimationClips = GenericFunctions.BuildAnimationClipDictionary(Animator, ANIM_NAME_IDLE, ANIM_NAME_HOVER_START, ANIM_NAME_HOVER_LOOP, ANIM_NAME_HOVER_END);
        }
    }

    public override void PlayDropZoneHint(TouchableItem item)
    {
        if (!m_IsEnabled)
        {
            return;
        }

        // Only treat containers holding at least one food item get the drop-zone hint.
        if (item is TreatContainer && (item as TreatContainer).FoodItems.Count > 0)
        {
            base.PlayDropZoneHint(item);
        }
    }
}
