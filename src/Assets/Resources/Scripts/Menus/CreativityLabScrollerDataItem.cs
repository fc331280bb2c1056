/*
 * Touchable tile in the creativity lab scroller. It works out a lock state from crate rewards and
 * pack purchases, shows the matching visuals, and sends taps either to the owner's callback or to
 * the store. Initialize stores the callbacks and the resting position, and Refresh recomputes the
 * lock state later. A touch records its start in OnTouchBegan. OnTouchMoved turns it into a drag
 * once it has moved far enough sideways. OnTouchEnded starts the return, and Update eases the tile
 * back to rest. One gift box material is kept in a static field and shared by all tiles until
 * Clean clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreativityLabScrollerDataItem : MonoBehaviour, ITouchable
{
	/// <summary>
	/// STATIC while resting, DRAGGED while following the finger, RETURNING while UpdatePosition
	/// moves it back toward m_StartLocalPosition.
	/// </summary>
	public enum eTouchState
	{
		STATIC,
		DRAGGED,
		RETURNING
	}

	/// <summary>
	/// AVAILABLE lets taps reach the owner, LOCK_ICON sends taps to the store, and GIFT_BOX hides
	/// the item behind a gift box until its crate achievement is completed.
	/// </summary>
	protected enum eLockState
	{
		AVAILABLE,
		LOCK_ICON,
		GIFT_BOX
	}



	[SerializeField]
	[Header("Assets")]
	protected AlriLix			m_TileAsset;
	[SerializeField]
	protected AlriLix 			m_DisplayedAsset;
	[SerializeField]
	protected AlriLix 			m_CheckMark;
	[SerializeField]
	protected UIButton 				m_Button;
	[SerializeField]
	protected ParticleSystem 		m_RevealParticles;

	[SerializeField]
	[Header("Locking")]
	protected LockIcon				m_LockIcon;
	[SerializeField]
	protected AlriLix 			m_GiftboxIcon;

	/// <summary>
	/// Set the first time SetupGiftbox runs with a gift box icon, so the renderer material and tint
	/// are set up only once per tile.
	/// </summary>
	private bool					m_GiftboxIsSetUp;

	[SerializeField]
	[Header("SFX")]
	protected AudioClip				m_TapSFX;

	/// <summary>
	/// Recomputed by Initialize and Refresh; IsAvailable, IsLocked, taps and reveal particles all
	/// read it.
	/// </summary>
	protected eLockState 			m_LockState;
	protected TruckLayoutBuilder.TruckItemInfo 				m_ItemInfo;
	protected CreativityLabState.eItemType 					m_ItemType;

	protected StoreLauncher 				m_StoreLauncher;

	/// <summary>
	/// Static, so the first tile that needs a gift box builds this material and every later tile
	/// reuses it until Clean sets it back to null.
	/// </summary>
	private static Material				m_GiftboxMaterial = null;

	/// <summary>
	/// Given by Initialize; OnDestroy clears the first three.
	/// </summary>
	private System.Action< CreativityLabScrollerDataItem >		m_OnButtonTapped;
	private System.Action< CreativityLabScrollerDataItem >		m_OnItemDragged;
	private System.Action< CreativityLabScrollerDataItem >		m_OnItemDragEnd;
	private System.Action< CreativityLabScrollerDataItem >		m_OnReturnedToPosition;

	[SerializeField]
	[Header("Info")]
	protected string 				m_ItemId = string.Empty;


	// TOUCH
	[SerializeField]
	[Header("Touch")]
	private TouchHandler.Priority					m_TouchPriority			= TouchHandler.Priority.Interface5;

	[SerializeField]
	[TypeSafeEnum(typeof(eCharacterId))]
	protected string								m_AssociatedCharacter	= eCharacterId.STRAWBERRY;

	[SerializeField]
	private float 		m_MaxSpeed 				= 50.0f;
	[SerializeField]
	private float 		m_TimeToReachMaxSpeed	= 0.5f;

	/// <summary>
	/// Resting position. Its z is moved by DRAGGING_Z_OFFSET when a drag ends and moved back on
	/// arrival, so the returning tile travels toward a target offset in depth.
	/// </summary>
	private Vector3 	m_StartLocalPosition 	= Vector3.zero;
	private Vector3 	m_StartTouchPosition 	= Vector3.zero;
	private Vector3 	m_CurrentTouchPosition 	= Vector3.zero;

	private TouchableComponent 		m_TouchComponent;

	private eTouchState				m_TouchState;

	private float 		m_CurrentSpeed;
	private float 		m_SpeedRatio;

	/// <summary>
	/// Cleared by StopTouches and set by ResumeTouches; it gates taps, drag starts, moves and the
	/// release event.
	/// </summary>
	private bool 		m_CanReactToTouches = true;

	private bool 		m_IsSelected;

	/// <summary>
	/// Measured in GUI camera world units along x only, so vertical finger movement alone never
	/// starts a drag.
	/// </summary>
	private const float MINIMUM_X_DISTANCE_FOR_DRAG = 30.0f;
	private const float DRAGGING_Z_OFFSET = -13.0f;

	private const string SHADER_NAME = "TelraTia/Color Ramp Alpha Multi";
	private const string MULTI_COLOR_RAMP_TEXTURE_PATH = "Textures/MultiColorRamp/CreativityLab/GiftboxColorRamp";

	public string 			ItemId
	{
		get
		{ 
			return m_ItemId;
		}
	}

	public bool 			IsAvailable
	{
		get
		{
			return m_LockState == eLockState.AVAILABLE;
		}
	}

	public bool 			IsLocked
	{
		get
		{
			return m_LockState == eLockState.LOCK_ICON;
		}
	}

	public eTouchState 		TouchState
	{
		get
		{
			return m_TouchState;
		}
	}

	public CreativityLabState.eItemType 				ItemType
	{
		get
		{
			return m_ItemType;
		}
	}

	public bool 			IsSelected
	{
		get
		{
			return m_IsSelected;
		}
	}

	public TruckLayoutBuilder.TruckItemInfo 				ItemInfo
	{
		get
		{
			return m_ItemInfo;
		}
	}

	public eCharacterId		CharacterId
	{
		get
		{
			return m_AssociatedCharacter;
		}
	}

	public AlriLix 		Tile
	{
		get
		{
			return m_TileAsset;
		}
	}



	private void 		Awake()
	{
		RegisterTouchComponent();
		// The check mark stays hidden until ToggleSelection(true).
		m_CheckMark.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void 		Update () 
	{
		// While paused, dragging and returning both freeze where they are.
		if ( PauseManager.Instance.IsPaused )
		{
			return;
		}

		UpdatePosition();
	}

	private void 		OnDestroy()
	{
		UnregisterTouchComponent();

		// Removes the handler that Initialize subscribes.
		m_Button.ButtonFiredResponse -= OnButtonTapped;

		m_OnButtonTapped 	= null;
		m_OnItemDragged 	= null;
		m_OnItemDragEnd 	= null;
	}

	/// <summary>
	/// The lock state comes from inspector fields m_ItemId and m_AssociatedCharacter, so it can be
	/// evaluated before the item info and callbacks are stored.
	/// </summary>
	public virtual void 		Initialize( Vector3 localPosition, TruckLayoutBuilder.TruckItemInfo itemInfo, CreativityLabState.eItemType itemType, 
		List< Material > sharedMaterials, 
		System.Action< CreativityLabScrollerDataItem > onButtonTapped, System.Action< CreativityLabScrollerDataItem > onItemDragged, System.Action< CreativityLabScrollerDataItem > onItemDragEnd, 
		System.Action< CreativityLabScrollerDataItem > onReturnedToPosition,
		StoreLauncher storeLauncher )
	{
		m_LockState = IsItemUnlocked();

		ApplyLockState( m_LockState );

		// On a first visit no reveal particles play here, even for newly unlocked items.
		if ( !CreativityLabContext.IsFirstVisit )
		{
			TryPlayRevealParticles();
		}

		m_ItemInfo	= itemInfo;
		m_ItemType	= itemType;

		m_OnButtonTapped 		= onButtonTapped;
		m_OnItemDragged 		= onItemDragged;
		m_OnItemDragEnd 		= onItemDragEnd;
		m_OnReturnedToPosition	= onReturnedToPosition;

		m_StoreLauncher			= storeLauncher;

		transform.localPosition = localPosition;
		// Later read by UpdatePosition as the return target and by SnapToOriginalPosition.
		m_StartLocalPosition 	= localPosition;

		m_Button.ButtonFiredResponse += OnButtonTapped;

		m_IsSelected = false;
	}

	public void 		StopTouches()
	{
		m_CanReactToTouches = false;
	}

	public void 		ResumeTouches()
	{
		m_CanReactToTouches = true;
	}

	/// <summary>
	/// Selection blocks drag handling in OnTouchBegan and OnTouchMoved.
	/// </summary>
	public void 		ToggleSelection( bool isSelected )
	{
		if ( isSelected )
		{
			m_CheckMark.gameObject.SetActive( true );

			m_IsSelected = true;
		}
		else
		{
			m_CheckMark.gameObject.SetActive( false );

			m_IsSelected = false;
		}
	}

	public void		SnapToOriginalPosition()
	{
		transform.localPosition = m_StartLocalPosition;
	}

	/// <summary>
	/// Reparents the given particle system onto this tile and places it 2 units along local z
	/// before playing; null is ignored.
	/// </summary>
	public void 	PlayHint( ParticleSystem particleSystem )
	{
		if ( particleSystem != null )
		{
			particleSystem.transform.parent 		= transform;
			particleSystem.transform.localPosition	= new Vector3( 0.0f, 0.0f, -2.0f );
			particleSystem.Play();
		}
	}

	/// <summary>
	/// Only drops the shared material; tiles that already ran SetupGiftbox keep their flag and skip
	/// setup afterwards.
	/// </summary>
	public static void 		Clean()
	{
		m_GiftboxMaterial = null;
	}

	/// <summary>
	/// Unlike Initialize, reveal particles are tried whether or not this is the first visit.
	/// </summary>
	public void 		Refresh()
	{
		m_LockState = IsItemUnlocked();

		ApplyLockState( m_LockState );

		TryPlayRevealParticles();
	}



	/// <summary>
	/// Crate rewards come first: the first reward whose content contains m_ItemId decides, giving
	/// AVAILABLE if its achievement is completed and GIFT_BOX otherwise. With no such reward, the
	/// item is locked only when neither starter nor upgrade is bought, so owning just the upgrade
	/// makes it AVAILABLE.
	/// </summary>
	protected virtual eLockState   IsItemUnlocked()
	{
		List< CrateRewardInfo > 	crateRewardInfos = AchievementManager.Instance.GetCrateRewards( m_AssociatedCharacter );

		for ( int i = 0; i < crateRewardInfos.Count; ++i )
		{
			if ( crateRewardInfos[i].RewardContent.Contains( m_ItemId ) )
			{
				return crateRewardInfos[i].Achievement.IsCompleted ? eLockState.AVAILABLE : eLockState.GIFT_BOX;
			}
		}

		if ( !GenericFunctions.HasPurchasedStarter( m_AssociatedCharacter ) && !GenericFunctions.HasPurchasedUpgrade( m_AssociatedCharacter ) )
		{
			return eLockState.LOCK_ICON;
		}

		return eLockState.AVAILABLE;
	} 

	protected virtual void 		TriggerStore()
	{
		m_StoreLauncher.LaunchStore( m_AssociatedCharacter );
	}

	/// <summary>
	/// Available items stop any reveal effect and go to the owner's callback, and locked items open
	/// the store when a launcher was given. Gift boxes do nothing here.
	/// </summary>
	private void 	OnButtonTapped()
	{
		if ( m_CanReactToTouches && IsAvailable )
		{
			if ( m_RevealParticles.isPlaying )
			{
				m_RevealParticles.Stop();
			}

			if ( m_OnButtonTapped != null )
			{
				m_OnButtonTapped( this );
			}
		}
		else if ( m_CanReactToTouches && IsLocked && m_StoreLauncher != null )
		{
			TriggerStore();
		}
	}

	private void 	UpdatePosition()
	{
		if ( m_TouchState == eTouchState.DRAGGED )
		{
			// Moves half the remaining distance toward the finger each frame, so the easing
			// depends on frame rate.
			transform.position = Vector3.Lerp( transform.position, m_CurrentTouchPosition, 0.5f );
		}
		else if ( m_TouchState == eTouchState.RETURNING )
		{
			// The speed grows with the square of the elapsed time and is applied per frame, not
			// scaled by deltaTime. Example: with m_TimeToReachMaxSpeed 0.5 and m_MaxSpeed 50,
			// after 0.25 s the ratio is 0.5 and each frame moves 50 * 0.25 = 12.5 units.
			m_SpeedRatio 		+= ( Time.deltaTime / m_TimeToReachMaxSpeed );
			m_CurrentSpeed 			= Mathf.Lerp( 0.0f, m_MaxSpeed, Mathf.Clamp01( m_SpeedRatio * m_SpeedRatio ) );

			float distance = Vector3.Distance( transform.localPosition, m_StartLocalPosition );

			// Snaps once the remaining distance fits within one step, so the tile never overshoots
			// its rest.
			if ( distance <= m_CurrentSpeed )
			{
				m_SpeedRatio 		= 0.0f;
				m_CurrentSpeed 		= 0.0f;

				// Undoes the offset added in OnTouchEnded, so the resting z is unchanged after a
				// full drag cycle.
				m_StartLocalPosition.z 	-= DRAGGING_Z_OFFSET;

				transform.localPosition	= m_StartLocalPosition;
				m_TouchState			= eTouchState.STATIC;

				// The button was disabled when the drag began in OnTouchMoved.
				m_Button.m_IsEnabled	= true;

				if ( m_OnReturnedToPosition != null )
				{
					m_OnReturnedToPosition( this );
				}
			}
			else
			{
				transform.localPosition += ( m_StartLocalPosition - transform.localPosition ).normalized * m_CurrentSpeed;
			}
		}
	}

	private void 	ApplyLockState( eLockState lockState )
	{
		switch( lockState )
		{
			// A gift box shows only the gift box and keeps the lock icon off.
			case eLockState.GIFT_BOX:
			{
				SetupGiftbox();

				m_DisplayedAsset.gameObject.SetActive(false);
				m_LockIcon.ToggleLock( false, false, false );

				break;
			}
			case eLockState.LOCK_ICON:
			{
				m_GiftboxIcon.gameObject.SetActive(false);
				m_DisplayedAsset.gameObject.SetActive(true);

				m_LockIcon.ToggleLock( true, false, false );

				break;
			}
			case eLockState.AVAILABLE:
			{
				m_GiftboxIcon.gameObject.SetActive(false);
				m_DisplayedAsset.gameObject.SetActive(true);

				// The second argument is true only when the icon was still showing locked, which
				// is the case when a locked item becomes available.
				m_LockIcon.ToggleLock( false, m_LockIcon.IsLocked ? true : false, false );

				break;
			}
		}
	}

	/// <summary>
	/// Only the first tile to need it copies its renderer material into the shared one, switching
	/// it to the color ramp shader and ramp texture. Each tile then tints its own icon with its
	/// character's ramp color. The displayed asset is hidden on every call.
	/// </summary>
	private void 	SetupGiftbox()
	{
		if ( m_GiftboxIcon != null && !m_GiftboxIsSetUp )
		{
			m_GiftboxIsSetUp = true;

			Renderer renderer = m_GiftboxIcon.GetComponent< Renderer >();

			if ( renderer != null )
			{
				if ( m_GiftboxMaterial == null )
				{
					m_GiftboxMaterial = new Material( renderer.material );

					Texture2D colorRamp = Resources.Load< Texture2D >( MULTI_COLOR_RAMP_TEXTURE_PATH );

					Shader shader = Shader.Find( SHADER_NAME );

					// If either the texture or the shader fails to load, the copy keeps its
					// original shader and is still shared.
					if ( colorRamp != null && shader != null )
					{
						m_GiftboxMaterial.shader = shader;
						m_GiftboxMaterial.SetTexture( "_RampTex", colorRamp );
					}
				}

				renderer.sharedMaterial 		= m_GiftboxMaterial;

				m_GiftboxIcon.color 			= GenericFunctions.GetMultiColorRampColor( m_AssociatedCharacter );
			}

			m_GiftboxIcon.gameObject.SetActive(true);
		}

		if ( m_DisplayedAsset != null )
		{
			m_DisplayedAsset.gameObject.SetActive(false);
		}
	}

	private void 	TryPlayRevealParticles()
	{
		// Plays only for available items that sat in a locked pack or are listed among the new
		// items to reveal.
		if ( m_LockState == eLockState.AVAILABLE )
		{
			if ( CheckIfWasLocked() || CreativityLabContext.NewItemsToReveal.Contains( m_ItemId ) )
			{
				m_RevealParticles.Play();
			}
		}
	}

	/// <summary>
	/// True when any entry in LockedPacks contains the character's starter pack item name.
	/// </summary>
	protected virtual bool 		CheckIfWasLocked()
	{
		for ( int i = 0; i < CreativityLabContext.LockedPacks.Count; ++i )
		{
			if ( CreativityLabContext.LockedPacks[i].Contains( GenericFunctions.GetStarterPackItemName( m_AssociatedCharacter ) ) )
			{
				return true;
			}
		}

		return false;
	}



	private void	RegisterTouchComponent()
	{
		// Registered at m_TouchPriority from Awake and released in OnDestroy through
		// UnregisterTouchComponent.
		m_TouchComponent = new TouchableComponent(this, true);
		m_TouchComponent.RegisterTouchComponent(m_TouchPriority);
		m_TouchComponent.getTouchHandler().m_swallowsTouches = false;
		m_TouchComponent.getTouchHandler().m_HandleMultipleTouch = true;
		m_TouchComponent.getTouchHandler().m_CancelPreviousTouches = true;
	}

	private void	UnregisterTouchComponent()
	{
		if (m_TouchComponent != null)
		{
			m_TouchComponent.UnregisterTouchComponent();
			m_TouchComponent = null;
		}
	}

	/// <summary>
	/// Unavailable items return true without recording a position. It returns false while the tile
	/// is dragged or returning, while touches are stopped, or while it is selected. Otherwise the
	/// start point is recorded in GUI camera world space.
	/// </summary>
	public bool 	OnTouchBegan( TouchEvent evt )
	{
		if ( !IsAvailable )
		{
			return true;
		}

		if ( m_TouchState != eTouchState.STATIC || !m_CanReactToTouches || m_IsSelected )
		{
			return false;
		}

		m_CurrentTouchPosition 	= CameraManager.Instance.GUICamera.ScreenToWorldPoint( new Vector3( evt.position.x, evt.position.y, 0.0f ) );
		m_StartTouchPosition 	= m_CurrentTouchPosition;

		return true;
	}

	public void 	OnTouchMoved( TouchEvent evt )
	{
		if ( !IsAvailable || !m_CanReactToTouches || m_IsSelected )
		{
			return;
		}

		m_CurrentTouchPosition 		= CameraManager.Instance.GUICamera.ScreenToWorldPoint( new Vector3( evt.position.x, evt.position.y, 0.0f ) );
		// The drag target sits at the parent's depth plus DRAGGING_Z_OFFSET, whatever depth the
		// tile had at rest.
		m_CurrentTouchPosition.z	= transform.parent.position.z + DRAGGING_Z_OFFSET;

		// Example: a touch that began at x 100 becomes a drag at x 131, since 31 > 30. Once
		// DRAGGED, later moves skip the distance check and m_OnItemDragged is not called again.
		if ( m_TouchState == eTouchState.DRAGGED || Mathf.Abs( ( m_CurrentTouchPosition - m_StartTouchPosition ).x ) > MINIMUM_X_DISTANCE_FOR_DRAG )
		{
			if ( m_TouchState != eTouchState.DRAGGED )
			{
				if ( m_OnItemDragged != null )
				{
					m_OnItemDragged( this );
				}
			}

			m_TouchState = eTouchState.DRAGGED;

			// Cancels and disables the button once per drag; UpdatePosition re-enables it on
			// arrival.
			if ( m_Button.m_IsEnabled )
			{
				m_Button.CancelButton();
				m_Button.m_IsEnabled = false;
			}
		}
	}

	public void 	OnTouchEnded( TouchEvent evt )
	{
		if ( m_CanReactToTouches )
		{
			// Fired on every release while touches are allowed, whatever the lock state, with a
			// flag saying whether the item is a gift box. The tap sound is skipped for gift boxes.
			GameEvents.Fire( GameEvent.OnCreativityLabTapLockedItem, this, eCharacterId.SafeCast( (string)CharacterId ), m_LockState == eLockState.GIFT_BOX );

			if ( m_LockState != eLockState.GIFT_BOX )
			{
				AudioManager.Instance.PlaySFX( m_TapSFX );
			}
		}

		// Only a drag ends in a return. A canceled touch still returns the tile but does not call
		// m_OnItemDragEnd.
		if ( IsAvailable && m_TouchState == eTouchState.DRAGGED )
		{
			AudioManager.Instance.PlaySFX( m_TapSFX );

			m_TouchState = eTouchState.RETURNING;

			// Moves the return target's z by DRAGGING_Z_OFFSET; UpdatePosition reverses this on
			// arrival.
			m_StartLocalPosition.z 	+= DRAGGING_Z_OFFSET;

			if ( m_OnItemDragEnd != null && evt.phase != TouchPhase.Canceled )
			{
				m_OnItemDragEnd( this );
			}
		}
	}
}
