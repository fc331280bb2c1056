#region using statements

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#endregion

/// <summary>
/// This component allows a game object to be dragged by a finger during the game.
/// </summary>
public class DraggableItem : TouchableItem
{
    #region statics

    #region contants
    public const float      SNAP_BACK_TIME                      = 1f;
	/// <summary>
	/// A dragged item sits at z = DRAG_DEPTH - fingerId, so finger 0 puts it at -80 and finger 1 at
	/// -81. Items held by different fingers therefore stay at distinct depths.
	/// </summary>
	public const float 		DRAG_DEPTH							= -80f;
		
	#endregion
	#region structs

	/// <summary>
	/// A struct to help sorting the raycast results according to distance
	/// </summary>
	private class SortByDistance : IComparer<RaycastHit2D>
	{
		/// <summary>
		/// Orders hits by ascending distance from this collider's bounds center to each hit
		/// collider's bounds center.
		/// </summary>
		private Collider2D m_Collider = null;

		public SortByDistance( Collider2D collider )
		{
			m_Collider = collider;
		}

		public int Compare( RaycastHit2D a, RaycastHit2D b )
		{
			float d_a = Vector3.Distance( m_Collider.bounds.center, a.collider.bounds.center );
			return d_a.CompareTo( Vector3.Distance( m_Collider.bounds.center, b.collider.bounds.center ) );
		}
	}

	#endregion

	#region enums

	/// <summary>
	/// Determine what happends once the object is dropped by its parent
	/// </summary>
	public enum eDragEndAction
	{
		MOVE_BACK,
		SNAP_BACK,
		DISAPEAR_REAPEAR,
		DESTROY
	}

	#endregion

	#endregion

	#region fields

	#region inspector fields (public 1st, aphabetical order)

    [Header("Visuals")]
	[SerializeField] protected GameObject		m_DraggedVisual;					// The visual shown when grabbing the item
	/// <summary>
	/// OnInitialize sets this to the negated absolute gap to the dragged visual, so x and y are
	/// zero or negative and z is always 0.
	/// </summary>
	protected Vector3							m_DraggedVisualOffset			= Vector3.zero;		// The offset vector applied once we display our Food Item. NOTE THIS DON'T AFFECT THE PREFAB IN ANYWAY. OFFSET IS APPLIED WITH LastTouchPosition.
	[SerializeField] protected GameObject		m_PlacedVisual;						// The visual shown when the item is placed
	
	[SerializeField] protected eDragEndAction	m_DefaultDragEndAction;				// Determine what happends once it is dropped
	
	[Header("Drag Info")]
    [SerializeField] protected float 			m_DragRepositionSpeed 			= 1000f;
	[SerializeField] protected float			m_DragScale						= 1.25f;
	[SerializeField] protected float 			m_DragScaleSpeed				= 20f;
	
	[Header("Drag Info Iphone")]
	[SerializeField] protected float			m_DragScaleIphone				= 1.4f;
	[SerializeField] protected float 			m_DraggOffsetIphone				= 15f;
	
	[SerializeField] protected float			m_MinimumDragRequirement		= 15f;

    [SerializeField] protected float            m_ScaleUpTime;

    #endregion

    #region non-inspector fields (protected 1st, then private, all alphabetical order)
    
    protected bool				m_IsDraggable					= true;
    protected Vector3			m_LastTouchPosition				= Vector3.zero;

    protected Vector3			m_InitialLocalPosition;
	protected Vector3			m_InitialScale;
	protected bool				m_IsBeingDragged;

	protected float				m_DragOffset					= 0;
	protected float				m_ExtraOffset					= 0;
	protected int				m_FingerID						= 0;
	
	protected DropZone			m_LastHoveredDropZone			= null;				// When dragging our ui item around, we need to keep track of the last drop zone it was hovering for visuals.
	private float               m_DeltaDrag                     = 0;                // Used when checking for when we should drop on the dropzone
    #endregion

    #endregion

    #region properties

    public bool IsDraggable
    {
        get
        {
            return m_IsDraggable;
        }
        set
        {
            m_IsDraggable = value;
        }
    }

    public bool IsBeingDragged
	{
		get
		{
			return m_IsBeingDragged;
		}
	}

	public Vector3 InitialLocalPosition
	{
		get
		{
			return m_InitialLocalPosition;
		}
		set
		{
			m_InitialLocalPosition = value;
		}
	}

	public Vector3 InitialLocalScale
	{
		get
		{
			return m_InitialScale;
		}
		set
		{
			m_InitialScale = value;
		}
	}
	#endregion

	#region methods

	#region virtual methods

	protected override void Awake()
	{
		TransformToRatio.eScreenRatio currentRatio = TransformToRatio.GetClosestScreenRatio( Screen.width, Screen.height );
		// On these two screen ratios, the iPhone scale and extra lift replace the defaults before
		// base.Awake runs.
		if( currentRatio == TransformToRatio.eScreenRatio.iPhone_3_2 ||  currentRatio ==  TransformToRatio.eScreenRatio.iPhoneX_Landscape)
		{
			m_DragScale 	= m_DragScaleIphone;
			m_ExtraOffset 	= m_DraggOffsetIphone;
		}

		base.Awake();
	}
	
	protected virtual void Update()
	{
        // While paused, the item neither follows the finger nor eases its scale.
        if( PauseManager.Instance.IsPaused )
        {
            return;
        }

		if( m_IsBeingDragged )
		{
			// The target height is the touch, plus the gap from the touch to the collider bottom,
			// plus the extra lift. Example: touch y 2, collider bottom 1.5 and extra 15 give 2 +
			// 0.5 + 15 = 17.5.
			Vector3 finalPos	= new Vector3( m_LastTouchPosition.x, m_LastTouchPosition.y + m_DragOffset + m_ExtraOffset, DRAG_DEPTH - (float)m_FingerID );
            // MoveTowards caps each frame's step at speed times frame time, about 1000 × 0.016 ≈
            // 16 units at 60 fps.
            transform.position	= Vector3.MoveTowards(transform.position, finalPos, m_DragRepositionSpeed * Time.deltaTime);

			Vector3 finalScale	= new Vector3(m_DragScale, m_DragScale, 1);
            transform.localScale= Vector3.MoveTowards(transform.localScale, finalScale, m_DragScaleSpeed * Time.deltaTime);
		} 
		else
		{
            // This runs every frame while not dragged, so any other scaling of the item is pulled
            // back toward m_InitialScale at m_DragScaleSpeed.
            transform.localScale= Vector3.MoveTowards(transform.localScale, m_InitialScale, m_DragScaleSpeed * Time.deltaTime);
        }
	}
	
	#endregion

	#region TouchableItem methods

	/// <summary>
	/// base.OnTouchBegan is only reached for draggable, enabled items, and a false from it rejects
	/// the touch.
	/// </summary>
	public override bool OnTouchBegan( TouchEvent evt )
	{
        if( m_IsDraggable == false )
        {
            return false;
        }
        else if( this.enabled == false )
        {
            return false;
        }
        else if( base.OnTouchBegan( evt ) == false )
		{
			return false;
		}
		else
		{
			m_FingerID          =  evt.fingerId;

            // Stops a running return or scale-up tween so it does not fight the drag.
            iTween.Stop(gameObject);
            ShowDraggedVisual();

			m_LastTouchPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint( evt.position ) + m_DraggedVisualOffset;
            
            // Drag distance restarts at zero for each touch, and OnTouchEnded compares it with
            // m_MinimumDragRequirement.
            m_DeltaDrag = 0f;
			transform.position	= new Vector3(m_LastTouchPosition.x, m_LastTouchPosition.y, DRAG_DEPTH-(float)m_FingerID);
			// This is measured after snapping to the touch, so it is the distance from the touch
			// point down to the collider's bottom edge.
			m_DragOffset		= transform.position.y - m_Collider.bounds.min.y;
            m_IsBeingDragged 	= true;

			HintManager.Instance.OnDragBegin (this);

			return true;
		}
	}
	
	public override void OnTouchMoved( TouchEvent evt )
	{
        // Late call back needs to be ignored
        if( gameObject == null )
        {
            return;
        }
        // Either not draggable or not pick-up-able, nothing should happend
        else if( m_IsDraggable == false )
        {
            return;
        }
        else if( this.enabled == false )
        {
            return;
        }

		// The gameObject check catches callbacks that arrive after Destroy, since a destroyed
		// Unity object compares equal to null.
		base.OnTouchMoved( evt );
		
		Vector3 touchPosition		= CameraManager.Instance.MainCamera.ScreenToWorldPoint( evt.position ) + m_DraggedVisualOffset;
		Vector3 touchDelta			= touchPosition - m_LastTouchPosition;

        // Accumulates path length in x and y, not net displacement, so moving out and back still
        // counts toward the drop threshold.
        m_DeltaDrag += Vector2.Distance(touchPosition, m_LastTouchPosition);

        // Shifting by the delta keeps the item's current offset from the finger, and Update then
        // eases it toward the lifted target.
        transform.position = transform.position + touchDelta;
        m_LastTouchPosition = touchPosition;

        CheckForClosestHoveringZone();
    }
	
	public override void OnTouchEnded( TouchEvent evt )
	{
        // Late call back needs to be ignored
        if( gameObject == null )
        {
            return;
        }
        // Either not draggable or not pick-up-able, nothing should happend
        else if( m_IsDraggable == false )
        {
            return;
        }
        else if( this.enabled == false )
        {
            return;
        }

		base.OnTouchEnded( evt );

        // A cancelled touch, or a path no longer than m_MinimumDragRequirement (15 by default),
        // counts as a tap and only runs the default drag end action.
        if (TouchState != TouchableComponent.TouchableComponentState.TouchCancel && m_DeltaDrag > m_MinimumDragRequirement )
        {
            // The hovered zone is told the hover ended before any drop handler runs.
            if( m_LastHoveredDropZone != null && m_LastHoveredDropZone.OnItemHovering != null )
            {
                m_LastHoveredDropZone.OnItemHovering( this, false );
            }
            m_LastHoveredDropZone = null;

            // Find the current drop zone
            DropZone dropZone = GetClosestTouchingDropZone( false );
            if (dropZone != null && dropZone.OnItemDropped != null)
            {
                // On an accepted drop OnDragEnd is not called. The zone's handler decides where
                // the item goes, and m_FingerID is left as it is.
                dropZone.OnItemDropped(this);
            }
            else
            {
                // For failures, we will do a second pass allowing fails to be registered as a result of the drag
                dropZone = GetClosestTouchingDropZone( true );
                // The second pass may return a zone that rejected the item but supports failure.
                // The item still runs its default drag end action afterwards.
                if (dropZone != null && dropZone.OnItemDroppedFail != null)
                {
                    dropZone.OnItemDroppedFail( this );
                }

                OnDragEnd();
            }
        }
        else
        {
            OnDragEnd();
        }

        // Reached on every path that passed the guards, so hints always get a matching drag end.
        HintManager.Instance.OnDragEnd(this);

        m_DeltaDrag         = 0;
		m_IsBeingDragged	= false;
	}

	#endregion
	
	/// <summary>
    /// Set the objects position as the initial visible default position
    /// </summary>
    public void SetInitialPosition()
    {
        m_InitialLocalPosition  = transform.localPosition;
		m_InitialScale			= transform.localScale;
    }

	/// <summary>
	/// Shows the visual that is displayed when dragging..
	/// </summary>
	public virtual void ShowDraggedVisual()
	{
		// When both fields hold the same object, it is left active instead of being turned off and
		// back on.
		if( m_PlacedVisual != null && m_PlacedVisual != m_DraggedVisual )
		{
			m_PlacedVisual.SetActive( false );
		}

		if( m_DraggedVisual != null )
		{
			m_DraggedVisual.SetActive( true );
		}

        ResizeCollider();

        AudioManager.Instance.PlaySFX("SSCICI_IG_FingerSnap");
    }

	/// <summary>
	/// Shows the visual that is displayed when the item has been placed in its factory.
	/// </summary>
	public virtual void ShowPlacedVisual()
	{
		if( m_DraggedVisual != null && m_DraggedVisual != m_PlacedVisual )
		{
			m_DraggedVisual.SetActive( false );
		}

		if( m_PlacedVisual != null )
		{
			m_PlacedVisual.SetActive( true );
		}

        ResizeCollider();
	}

	public virtual void DisableVisuals()
	{
		if( m_DraggedVisual != null )
		{
			m_DraggedVisual.SetActive( false );
		}
		if( m_PlacedVisual != null )
		{
			m_PlacedVisual.SetActive( false );
		}
	}
	/// <summary>
	/// Called once the item is dragged, dropped by a finger.
	/// We need to act accordingly to the dropzone that is receiver of our finger action.
	/// 
	/// </summary>
	public virtual void OnDragEnd()
    {
		OnDragEnd( m_DefaultDragEndAction );
    }

	/// <summary>
	/// Called once the item is dragged, dropped by a finger.
	/// We need to act accordingly to the dropzone that is receiver of our finger action.
	/// 
	/// </summary>
	public virtual void OnDragEnd( eDragEndAction dragEndAction )
	{
		// Values not listed do nothing here, but m_FingerID is still reset to 0.
		switch( dragEndAction )
		{
		case eDragEndAction.MOVE_BACK:
			ReturnToInitialPosition();
			break;
		case eDragEndAction.SNAP_BACK:
			SnapBackToInitialPosition();
			break;
		case eDragEndAction.DESTROY:
			DestroyItem();
			break;
		case eDragEndAction.DISAPEAR_REAPEAR:
			DisapearBackToInitialPosition();
			break;
		}

        m_FingerID = 0;
	}

	#region onstart

	protected override void OnInitialize()
	{
		base.OnInitialize();
		
        // Set our object initial position so can return to it
        SetInitialPosition();
		transform.localScale = m_InitialScale;

		if( m_DraggedVisual != null )
		{
			// Uses absolute gaps, so the offset always points down and left whichever side the
			// visual sits on. Example: visual at (3,5) and item at (1,2) give (-2,-3).
			m_DraggedVisualOffset.x = -Mathf.Abs( m_DraggedVisual.transform.position.x - transform.position.x );
			m_DraggedVisualOffset.y = -Mathf.Abs( m_DraggedVisual.transform.position.y - transform.position.y );
			m_DraggedVisualOffset.z = 0;
		}

    }

    #endregion
    
	#region drag_actions

	/// <summary>
	/// Reset the userInput to its initial position and prepare it for drag and drop
	/// </summary>
	protected virtual void ReturnToInitialPosition()
    {
		Hashtable resetPositionParams = new Hashtable();
        resetPositionParams.Add("position", new Vector3(m_InitialLocalPosition.x, m_InitialLocalPosition.y, transform.InverseTransformPoint(0, 0, DRAG_DEPTH).z));
        resetPositionParams.Add("time", SNAP_BACK_TIME);
        resetPositionParams.Add("easetype", iTween.EaseType.easeInOutQuad);
        // iTween calls this by method name when the 1 second tween finishes, which sets the exact
        // initial position and the placed visual. Renaming the method breaks the callback without
        // a compile error.
        resetPositionParams.Add("oncomplete", "SnapBackToInitialPosition");
        resetPositionParams.Add("islocal", true);

        ShowDraggedVisual();

		iTween.MoveTo(gameObject, resetPositionParams);
    }

	/// <summary>
	/// default config value is to snap back
	/// </summary>
	protected virtual void SnapBackToInitialPosition()
	{
		transform.localPosition = m_InitialLocalPosition;

        ShowPlacedVisual();
    }

	/// <summary>
	/// Destroys the item.
	/// </summary>
	protected virtual void DestroyItem()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// disappars from the inital position and reappears to its initial position with a scale up animation
	/// </summary>
	protected virtual void DisapearBackToInitialPosition()
    {
		// Starts from zero scale at the initial position. Both this tween and Update's scale
		// easing drive it back to m_InitialScale.
		gameObject.transform.localScale = new Vector3(0,0,0);
        gameObject.transform.localPosition = m_InitialLocalPosition;

        Hashtable resetPositionParams   = new Hashtable();
        resetPositionParams.Add("scale", m_InitialScale);
        resetPositionParams.Add("time", m_ScaleUpTime);
        resetPositionParams.Add("easetype", iTween.EaseType.easeInOutQuad);
		resetPositionParams.Add("islocal", true);

        iTween.ScaleTo(gameObject, resetPositionParams);
    }

	/// <summary>
	/// Finds out what is the closest drop zone and checks if it is receptive to our drop item or not.
	/// </summary>
	/// <returns>The closest touching drop zone.</returns>
	/// <param name="allowFail">If set to <c>true</c> allow fail.</param>
	protected virtual DropZone GetClosestTouchingDropZone( bool allowFail = false )
	{
		List<RaycastHit2D> collidingObjects = new List<RaycastHit2D>( Physics2D.BoxCastAll( m_Collider.bounds.center, m_Collider.bounds.size, 0f, Vector3.forward ) );
		SortByDistance sortByDistance = new SortByDistance( m_Collider );
		// Nearest hits are tested first, so the first zone that passes is the closest one.
		collidingObjects.Sort( sortByDistance );

		// Drop zones under this item itself are skipped, so it never drops onto its own children.
		List<DropZone> childrenDropZones = new List<DropZone>( GetComponentsInChildren< DropZone >() );
		for( int hitIndex = 0; hitIndex < collidingObjects.Count; hitIndex ++ )
		{
			DropZone dropZone = collidingObjects[hitIndex].transform.GetComponent< DropZone >();
			if( dropZone != null )
			{
				// Find the drop zone that is the closest
				if( ( childrenDropZones.Contains( dropZone ) == false ) &&
				    ( dropZone.IsActive == true ) )
				{
					// OnDropAccepted is read right after VerifyDrop(this), so the check uses the
					// zone's state following that call.
					dropZone.VerifyDrop( this );
					if( dropZone.OnDropAccepted || (dropZone.SupportsFail && allowFail) )
					{
						return dropZone;
					}
				}
			}
		}
		return null;
	}

    protected void CheckForClosestHoveringZone()
    {
        // On low-end devices hover feedback is skipped and m_LastHoveredDropZone stays unchanged.
        if (TieredOptimizationHelper.GetDeviceClass() != TieredOptimizationHelper.eDeviceClass.LOW_END)
        {
            DropZone currentDropZone = GetClosestTouchingDropZone();

            if (currentDropZone != m_LastHoveredDropZone)
            {
                // The new zone is told of the hover before the old one is told it ended.
                if (currentDropZone != null && currentDropZone.OnItemHovering != null)
                {
                    currentDropZone.OnItemHovering( this, true );
                }

                if (m_LastHoveredDropZone != null && m_LastHoveredDropZone.OnItemHovering != null )
                {
                    m_LastHoveredDropZone.OnItemHovering( this, false );
                }

                m_LastHoveredDropZone = currentDropZone;
            }
        }
    }

    #endregion
    #endregion
}
