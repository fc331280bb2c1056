/*
 * Appliance button that tells observers about taps with a string event. While enabled, it runs a
 * hint timer that restarts itself every m_InactivityTime seconds; disabling stops it.
 */
using UnityEngine;

public class ApplianceButton : TappableItem {

	public const string APPLIANCE_TAPPED_EVENT = "APPLIANCE_BUTTON_TAPPED";

	protected bool m_IsEnabled;

	public bool IsEnabled {
		get { return m_IsEnabled; }
		// Only a real change calls OnApplianceButtonEnabled, so setting the same value again does
		// not restart the hint timer.
		set { if (m_IsEnabled != value) {
				m_IsEnabled = value;
				OnApplianceButtonEnabled();
			}
		}
	}

	[SerializeField]
	protected Transform m_TapHintAnchor;


	protected Timer m_HintTimer = new Timer(0.0f);
	[SerializeField]
	[Header("Hint")]
	protected float m_InactivityTime = 3f;

	public Vector3 TapHintPosition {
		get { return (m_TapHintAnchor == null)? this.transform.position : m_TapHintAnchor.position; }
	}

	protected virtual void Update() {
		m_HintTimer.Update();
	}

	protected virtual void OnApplianceButtonEnabled() {
		if (m_IsEnabled) {
			StartHint();
		} else {
			StopHint();
		}
	}

	protected virtual void StartHint() {
		m_HintTimer.Start(m_InactivityTime);
	}


	protected virtual void StopHint() {
		m_HintTimer.Stop();
	}

	// Use this for initialization
	protected override void OnInitialize () {
		
		base.OnInitialize();

		OnApplianceButtonEnabled();

		// Restarting from its own completion keeps the timer cycling until StopHint runs.
		m_HintTimer.m_OnDone += StartHint;
		

	}

	protected override void OnTap(TouchEvent evt) {
		base.OnTap(evt);
		NotifyObservers(APPLIANCE_TAPPED_EVENT);
	}
}
