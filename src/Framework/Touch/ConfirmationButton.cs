using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The "play" button shown under the selected level icon (anchored by ConfirmationButtonAnchor).
/// It scales in and out, and notifies its observers when its UIButton is fired.
/// </summary>
public class ConfirmationButton : Subject, IObserver
{
	public enum eState
	{
		HIDDEN,
		SHOWING,
		SHOWN,
		HIDING
	}

	#region Member variables

	[SerializeField]
	protected UIButton					m_Button		= null;

	[SerializeField]
	protected float						m_ShowTime		= 0.3f;

	[SerializeField]
	protected float						m_HideTime		= 0.2f;

	protected eState					m_State			= eState.SHOWN;
	protected ConfirmationButtonAnchor	m_CurrentAnchor	= null;
	protected Vector3					m_ShownScale	= Vector3.one;
	protected Action					m_OnShowDone	= null;
	protected Action					m_OnHideDone	= null;
	private bool						m_IsInitialized	= false;

	#endregion

	#region Properties

	public eState State
	{
		get { return m_State; }
	}

	/// <summary>
	/// The anchor the button is attached to.
	/// </summary>
	public ConfirmationButtonAnchor CurrentAnchor
	{
		get { return m_CurrentAnchor; }
		set { m_CurrentAnchor = value; }
	}

	#endregion

	#region Unity API

	protected virtual void Awake()
	{
		Initialize();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (m_Button != null)
		{
			m_Button.UnregisterObserver(this);
		}
		m_OnShowDone = null;
		m_OnHideDone = null;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Shows the button: scales it in, or sets it shown at once when immediate.
	/// </summary>
	public void Show(bool immediate = false, Action onDone = null)
	{
		Initialize();

		if (m_State == eState.SHOWN)
		{
			if (onDone != null)
			{
				onDone();
			}
			return;
		}

		m_OnHideDone = null;
		m_OnShowDone = onDone;
		gameObject.SetActive(true);
		iTween.Stop(gameObject);

		if (immediate || m_ShowTime <= 0.0f)
		{
			transform.localScale = m_ShownScale;
			OnShowComplete();
			return;
		}

		if (m_State == eState.HIDDEN)
		{
			transform.localScale = Vector3.zero;
		}
		m_State = eState.SHOWING;

		Hashtable hash = new Hashtable();
		hash.Add("scale", m_ShownScale);
		hash.Add("time", m_ShowTime);
		hash.Add("easetype", iTween.EaseType.easeOutBack);
		hash.Add("oncomplete", "OnShowComplete");
		hash.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(gameObject, hash);
	}

	/// <summary>
	/// Hides the button: scales it out, or hides it at once when immediate; onDone runs once it is hidden.
	/// </summary>
	public void Hide(bool immediate = false, Action onDone = null)
	{
		Initialize();

		if (m_State == eState.HIDDEN)
		{
			if (onDone != null)
			{
				onDone();
			}
			return;
		}

		m_OnShowDone = null;
		m_OnHideDone = onDone;
		iTween.Stop(gameObject);

		if (immediate || m_HideTime <= 0.0f || !gameObject.activeInHierarchy)
		{
			transform.localScale = Vector3.zero;
			OnHideComplete();
			return;
		}

		m_State = eState.HIDING;

		Hashtable hash = new Hashtable();
		hash.Add("scale", Vector3.zero);
		hash.Add("time", m_HideTime);
		hash.Add("easetype", iTween.EaseType.easeInBack);
		hash.Add("oncomplete", "OnHideComplete");
		hash.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(gameObject, hash);
	}

	/// <summary>
	/// Fires the button: its observers are notified.
	/// </summary>
	public void OnButtonFired()
	{
		NotifyObservers(ButtonComponent.ButtonState.ButtonFire);
	}

	#endregion

	#region IObserver

	public virtual void OnNotify(ISubject aSubject, object aArgs)
	{
		if (m_Button != null && aSubject as UIButton == m_Button && aArgs is ButtonComponent.ButtonState
			&& (ButtonComponent.ButtonState)aArgs == ButtonComponent.ButtonState.ButtonFire)
		{
			OnButtonFired();
		}
	}

	#endregion

	#region Private Methods

	private void Initialize()
	{
		if (m_IsInitialized)
		{
			return;
		}
		m_IsInitialized = true;

		m_ShownScale = transform.localScale;
		if (m_ShownScale == Vector3.zero || !gameObject.activeSelf)
		{
			m_State = eState.HIDDEN;
		}
		if (m_ShownScale == Vector3.zero)
		{
			m_ShownScale = Vector3.one;
		}

		if (m_Button == null)
		{
			m_Button = GetComponentInChildren<UIButton>(true);
		}

		if (m_Button != null)
		{
			m_Button.RegisterObserver(this);
		}
	}

	private void OnShowComplete()
	{
		m_State = eState.SHOWN;

		Action onDone = m_OnShowDone;
		m_OnShowDone = null;
		if (onDone != null)
		{
			onDone();
		}
	}

	private void OnHideComplete()
	{
		m_State = eState.HIDDEN;
		gameObject.SetActive(false);

		Action onDone = m_OnHideDone;
		m_OnHideDone = null;
		if (onDone != null)
		{
			onDone();
		}
	}

	#endregion
}
