/*
 * A touchable UI button that creates a ButtonComponent in Awake, registers it with the touch
 * system and copies its touch settings onto the component's TouchHandler. Touch callbacks arrive
 * as OnButtonDown, OnButtonUp, OnButtonFire and OnButtonCancel. These set the component's state,
 * swap the sprite, move the optional icon, raise the matching event and call NotifyObservers.
 * NotifyObservers sends the current state and then resets it to idle, so observers check the
 * passed value with IsFired, IsDown, IsUp or IsCanceled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIButton : BaseTouchable, IButton
{
	/// <summary>
	/// Created in Awake and set back to null in OnDestroy.
	/// </summary>
	protected ButtonComponent buttonCtrl = null;
	
	[HeaderAttribute("Visual Component")]
	public AlriLix m_Sprite = null;
	public AlriLix m_IconSprite = null;
	public Transform m_IconObject = null;
	public int m_UIButtonID;
	
	[HeaderAttribute("Special Button Audio")]
	public bool m_IsPlaySFXOneShot =  true;
	public AudioClip m_ButtonFireSFX;
	public AudioClip m_ButtonDownSFX;
	
	[HeaderAttribute("Button Behavior")]
	public bool m_TelemetryEnabled = false;
	public bool m_MuteSFX = false;
	
	[HeaderAttribute("Button Sprites")]
	public string m_ButtonUpSpriteName = string.Empty;
	public string m_ButtonDownSpriteName = string.Empty;
	public string m_ButtonDisableSpriteName = string.Empty;
	public string m_IconEnableSpriteName = string.Empty;
	public string m_IconDisableSpriteName = string.Empty;

	/// <summary>
	/// Captured in Start. The down offset is added to it, and the up, fire and cancel paths restore
	/// it.
	/// </summary>
	protected Vector3 m_IconObjectInitialPosition;

	[HeaderAttribute("Effect of Touch")]
	[SerializeField]
	protected Vector3 m_IconObjectDownOffset = Vector3.zero;

	[HeaderAttribute("Touch Handling behavior")]
	public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Lowest;
	public bool m_SwallowsTouches = true;
	public bool m_UseMultiTouches = true;
	public bool m_CancelPreviousTouches = false;
	public float m_CancelThreshold = 0.0f;
	
	public ButtonComponent.ButtonState State
	{
		get
		{
			if(buttonCtrl != null)
				return buttonCtrl.m_ButtonState;
			return ButtonComponent.ButtonState.ButtonIdle;
		}
	}

	public bool m_IsEnabled = true;
	public event UIButtonResponse ButtonDownResponse;
	public event UIButtonResponse ButtonUpResponse;
	public event UIButtonResponse ButtonFiredResponse;
	public event UIButtonResponse ButtonCancelResponse;

	[SerializeField]
	public string m_ActionKey;

	public TouchHandler.Priority TouchPriority
	{
		get 
		{ 
			return m_TouchPriority;
		}
		set 
		{
			// Goes through SetTouchPriority so that a change made after Awake also reaches the
			// live TouchHandler.
			SetTouchPriority(value);
		}
	}
	
	public TouchHandler TouchHandler
	{
		get 
		{ 
			return buttonCtrl.getTouchHandler();
		}
	}
	
	public float CancelThreshold
	{
		get 
		{ 
			return m_CancelThreshold;
		}
		set
		{
			m_CancelThreshold = value;	
			buttonCtrl.m_CancelThreshold = m_CancelThreshold;
		}
	}

	protected virtual void Awake()
	{
		// The handler settings are copied from the fields only here. Later edits to
		// m_UseMultiTouches or m_CancelPreviousTouches do not reach the handler.
		buttonCtrl = new ButtonComponent(this);
		buttonCtrl.RegisterTouchComponent(m_TouchPriority);

		buttonCtrl.getTouchHandler().m_swallowsTouches =  m_SwallowsTouches;
		buttonCtrl.getTouchHandler().m_HandleMultipleTouch = m_UseMultiTouches;
		buttonCtrl.getTouchHandler().m_CancelPreviousTouches = m_CancelPreviousTouches;
		buttonCtrl.m_CancelThreshold = m_CancelThreshold;
	}

	protected virtual void Start()
	{
		if(m_IconObject != null)
		{
			// Records the icon's scene position as its rest position before any state change moves
			// it.
			m_IconObjectInitialPosition = m_IconObject.gameObject.transform.localPosition;
		}
	
		RefreshVisualStartState();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unregisters and drops the component so that later callbacks skip the component work.
		if(buttonCtrl != null)
		{
			buttonCtrl.UnregisterTouchComponent();
			buttonCtrl = null;	
		}
	}

	public void SetSwallowsTouches(bool swallowsTouches)
	{
		// Does nothing before Awake or after OnDestroy, and in that case m_SwallowsTouches is not
		// updated either.
		if(buttonCtrl != null)
		{
			m_SwallowsTouches = swallowsTouches;
			buttonCtrl.getTouchHandler().m_swallowsTouches = m_SwallowsTouches;
		}
	}

	public virtual void SwitchSprite(string name)
	{
		// Empty names are ignored, so a blank sprite field keeps whatever sprite is showing.
		if(m_Sprite != null && !string.IsNullOrEmpty(name))
		{
			m_Sprite.SwitchSprite(name);
		}
	}
	
	public virtual void SwitchIconSprite(string name)
	{
		if(m_IconSprite != null && !string.IsNullOrEmpty(name))
		{
			m_IconSprite.SwitchSprite(name);
		}
	}
	
	public virtual void SetEnabled( bool isEnabled )
	{
		m_IsEnabled = isEnabled;
		if(m_IsEnabled)
		{
			SwitchSprite(m_ButtonUpSpriteName);
			SwitchIconSprite(m_IconEnableSpriteName);
		}
		else
		{
			SwitchSprite(m_ButtonDisableSpriteName);
			SwitchIconSprite(m_IconDisableSpriteName);
		}
	}

	public virtual void RefreshVisualStartState()
	{
		if(m_Sprite == null)
		{
			// Falls back to the first AlriLix found in the children when none is assigned.
			m_Sprite = GetComponentInChildren<AlriLix>();
		}
	
		if(!m_IsEnabled)
		{
			SwitchSprite(m_ButtonDisableSpriteName);
			SwitchIconSprite(m_IconDisableSpriteName);
		}
		else
		{
			SwitchSprite(m_ButtonUpSpriteName);
			SwitchIconSprite(m_IconEnableSpriteName);
		}
	}

	public virtual bool OnButtonDown() 
	{ 
		// An inactive or disabled button returns false with no sprite change, sound, event or
		// notification.
		if(IsActive() && m_IsEnabled)
		{
			//always call OnButtonDown after checking earliest touching button - JIRA Task JIRA-184
			buttonCtrl.m_ButtonState = ButtonComponent.ButtonState.ButtonDown;
			m_State = BaseTouchableState.isActive;
			
			SwitchSprite(m_ButtonDownSpriteName);
			
			if(m_ButtonDownSFX != null && !m_MuteSFX)
				AudioManager.Instance.PlayUISFX(m_ButtonDownSFX, m_IsPlaySFXOneShot);
			
			if(ButtonDownResponse != null)
			{
				ButtonDownResponse();
			}
			
			NotifyObservers();

			if(m_IconObject != null)
			{
				// For example, a rest position of (0,0,0) with an offset of (0,-2,0) puts the icon
				// at (0,-2,0) until release.
				m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition + m_IconObjectDownOffset;
			}
			
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public virtual void OnButtonUp() 
	{ 
		if(buttonCtrl != null)
		{
			buttonCtrl.m_ButtonState = ButtonComponent.ButtonState.ButtonUp;
		}

		SwitchSprite(m_ButtonUpSpriteName);
		
		if(ButtonUpResponse != null)
		{
			ButtonUpResponse();
		}

		if(m_IconObject != null)
		{
			m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition;
		}
		
		NotifyObservers();
	}

	public virtual void OnButtonFire() 
	{
		SwitchSprite(m_ButtonUpSpriteName);
		
		if(m_TelemetryEnabled)
		{
			// With context "Shop" and object "Buy" the logged name is "Shop.Buy_Tapped"; with no
			// context it is just "Buy_Tapped".
			string eventName = string.Empty;

			TelemetryContext context = SingletonComponent<BudgeTelemetryWrapper>.Instance.GetCurrentContext();
		
		    if(context != null)
			{
				eventName = context.ContextName + ".";
			}

			eventName += this.name + "_Tapped";
			
			LockableItem item = this.GetComponent<LockableItem>();
			// A tapped item whose pack is still locked sends its name under "LockedItemSelected".
			if(item != null && !item.IsItemPackUnlocked)
			{
				Dictionary<string, string > parameters = new Dictionary<string, string>();
				parameters["LockedItemSelected"] = item.ItemName;
				BudgeTelemetryWrapper.LogEvent(eventName, parameters);
			}
			else
			{
				BudgeTelemetryWrapper.LogEvent(eventName);
			}
		}

		if(buttonCtrl != null)
		{
			// ButtonFire is set just before NotifyObservers, which passes it on and then resets
			// the state to idle.
			buttonCtrl.m_ButtonState = ButtonComponent.ButtonState.ButtonFire;
			m_State = BaseTouchableState.isDeactive;
			
			if(ButtonFiredResponse != null)
				ButtonFiredResponse();
			
			NotifyObservers();	
		}

		if(m_ButtonFireSFX != null && !m_MuteSFX)
		{
			AudioManager.Instance.PlayUISFX(m_ButtonFireSFX, m_IsPlaySFXOneShot);
		}
		
		if(m_IconObject != null)
		{
			m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition;
		}
	}
	
	public virtual void OnButtonCancel()
	{
		if(buttonCtrl != null)
		{
			buttonCtrl.m_ButtonState = ButtonComponent.ButtonState.ButtonCancel;
		}
		
		m_State = BaseTouchableState.isDeactive;

		// A disabled button keeps its disabled sprite when a touch is cancelled.
		if(m_IsEnabled)
		{
			SwitchSprite(m_ButtonUpSpriteName);
		}

		if(ButtonCancelResponse != null)
		{
			ButtonCancelResponse();
		}

		if(m_IconObject != null)
		{
			m_IconObject.gameObject.transform.localPosition = m_IconObjectInitialPosition;
		}
		
		NotifyObservers();
	}

	/// <summary>
	/// Null or ButtonState arguments are replaced by the component's current state; any other
	/// argument is forwarded unchanged. Nothing is sent once the component is gone.
	/// </summary>
	public override void NotifyObservers(object args = null)
	{
		//Take ButtonState as default removing casting in other place
		if(args == null || args is ButtonComponent.ButtonState)
		{
			if(buttonCtrl != null)
			{
				base.NotifyObservers(buttonCtrl.m_ButtonState);
				// Checked again because OnDestroy can null buttonCtrl while observers run.
				if(buttonCtrl != null)
					buttonCtrl.m_ButtonState = ButtonComponent.ButtonState.ButtonIdle;
			}
		}
		else
		{
			base.NotifyObservers(args);
		}
	}

	public void CancelButton()
	{
		if(buttonCtrl != null)
		{
			// Empties the handler's claimed touches, then follows the normal cancel path.
			buttonCtrl.getTouchHandler().m_claimedTouches.Clear();
			OnButtonCancel();
		}
	}
	
	public bool IsFired(ISubject subject, object args)
	{
		// The cast runs only when subject is this button. In that case args must be a ButtonState,
		// which NotifyObservers sends by default.
		return subject as UIButton == this && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.ButtonFire;
	}
	
	public bool IsDown(ISubject subject, object args)
	{
		return subject as UIButton == this && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.ButtonDown;
	}
	
	public bool IsUp(ISubject subject, object args)
	{
		return subject as UIButton == this && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.ButtonUp;
	}
	
	public bool IsCanceled(ISubject subject, object args)
	{
		return subject as UIButton == this && (ButtonComponent.ButtonState)args == ButtonComponent.ButtonState.ButtonCancel;
	}

	private void SetTouchPriority(TouchHandler.Priority priority)
	{
		// Stored even before Awake, so Awake registers with this priority.
		m_TouchPriority = priority;
	
		if(buttonCtrl != null)
		{
			TouchHandler touchHandler = buttonCtrl.getTouchHandler();
	
			if(touchHandler != null)
			{
				touchHandler.priority = priority;
			}
		}	
	}
}
