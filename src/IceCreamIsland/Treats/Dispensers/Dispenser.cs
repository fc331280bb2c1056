/*
 * Keeps a hidden template FoodItem and hands out copies of it. Each copy is instantiated as a
 * child, sized to the dispenser's collider and observed for touch events. When the current copy
 * starts being dragged, a replacement is made at once. When any observed item's touch ends, the
 * waiting copy is shown and that item is no longer observed. Enable, Disable and the touch methods
 * act only on the copy held in m_Clone.
 */
using UnityEngine;

public class Dispenser : Observer
{
    [SerializeField]
    protected FoodItem m_ItemToDispense;
    public FoodItem ItemToDispense
    {
        get { return m_ItemToDispense; }
    }

    [SerializeField]
    protected Collider2D m_Collider;
    protected FoodItem m_Clone;

    /// <summary>
    /// Set once by Initialize; until then Enable returns without doing anything.
    /// </summary>
    private bool m_IsInitialized = false;
    /// <summary>
    /// Set by DisableTouches(true); it blocks EnableTouches but not ForceEnableTouches, which
    /// clears it.
    /// </summary>
    private bool m_PreventTouchEnabling = false;
    /// <summary>
    /// When true, a replacement made during a drag stays hidden until some touch ends.
    /// </summary>
    private bool m_PreventMultiTouch = false;

    protected override void Start()
    {
        base.Start();
        Initialize();

        if (m_Collider == null)
        {
            m_Collider = GetComponentInChildren<Collider2D>();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_Clone != null)
        {
            m_Clone.UnregisterObserver(this);
        }
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        if (aSubject is FoodItem)
        {
            FoodItem lSubject = aSubject as FoodItem;
            // A FoodItem subject must pass a boxed eTouchState as its argument, or this cast
            // throws.
            TouchableItem.eTouchState lStatus = (TouchableItem.eTouchState)aArgs;

            if (lSubject != null)
            {
                if (lStatus == TouchableItem.eTouchState.TOUCH_MOVED && lSubject == m_Clone)
                {
                    // m_Clone now points to a fresh hidden copy, so later moves of the dragged
                    // item no longer match this branch.
                    RestockItem();

                    if (lSubject.RestockOnMove && !m_PreventMultiTouch)
                    {
                        ShowItem();
                    }
                }
                else if (lStatus == TouchableItem.eTouchState.TOUCH_END)
                {
                    // Shows the current copy, not the subject, so a replacement hidden during the
                    // drag appears once the touch ends.
                    ShowItem();
                    lSubject.UnregisterObserver(this);
                }
            }
        }
    }

    public void Enable()
    {
        if (!m_IsInitialized)
        {
            return;
        }

        RestockItem();
        ShowItem();
        enabled = true;
    }

    public void Disable()
    {
        Initialize();
        DestroyItem();
        enabled = false;
    }

    public void ForceEnableTouches()
    {
        m_PreventTouchEnabling = false;
        EnableTouches();
    }

    public void EnableTouches()
    {
        if (m_Clone != null && !m_PreventTouchEnabling)
        {
            m_Clone.IsDraggable = true;
        }
    }

    public void DisableTouches(bool preventEnabling = false)
    {
        m_PreventTouchEnabling = preventEnabling;

        if (m_Clone != null)
        {
            m_Clone.IsDraggable = false;
        }
    }

    public void EnableMultiTouch()
    {
        m_PreventMultiTouch = false;
    }

    public void DisableMultiTouch()
    {
        m_PreventMultiTouch = true;
    }

    public virtual FoodItem DispenseItem()
    {
        return Instantiate(m_ItemToDispense, transform);
    }

    protected void Initialize()
    {
        if (!m_IsInitialized)
        {
            RestockItem();

            // The template itself is hidden, so only its copies are seen.
            m_ItemToDispense.gameObject.SetActive(false);
            ShowItem(); // Show only dispensable item

            m_IsInitialized = true;
        }
    }

    protected void RestockItem()
    {
        m_Clone = DispenseItem();
        m_Clone.RegisterObserver(this);

        // Activated only around the resize and hidden again, so a restocked copy stays invisible
        // until ShowItem.
        m_Clone.gameObject.SetActive(true);

        if (m_Collider != null)
        {
            m_Clone.ResizedColliderTo(m_Collider);
        }

        m_Clone.gameObject.SetActive(false);
    }

    protected void DestroyItem()
    {
        if (m_Clone != null)
        {
            m_Clone.UnregisterObserver(this);
            Destroy(m_Clone.gameObject);
        }
    }

    protected void ShowItem(bool show = true)
    {
        if (m_Clone != null)
        {
            m_Clone.gameObject.SetActive(show);
        }
    }
}
