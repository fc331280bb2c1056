/*
 * Rocks this object's z rotation between the two angles of m_SwingAngleRange on a sine wave,
 * advanced each frame unless the global pause manager or IsPaused holds it.
 */
using UnityEngine;
using TelraTia.Extensions;

public class Swing : MonoBehaviour
{
	[SerializeField] private bool m_PlayOnAwake;
	[SerializeField] private float m_Speed = 1f;
	[SerializeField] private bool m_ResetRotationOnDisable;
	[SerializeField] private Vector2 m_SwingAngleRange;

	private float m_Timer;
	private bool m_IsEnabled;
	private bool m_IsPaused;
	private Quaternion m_OriginalRotation = Quaternion.identity;

	public virtual bool IsEnabled
	{
		get { return m_IsEnabled; }

		set
		{
			// Switching from off to on restarts the wave near its midpoint and steps it at once;
			// disabling restores the Awake rotation only when m_ResetRotationOnDisable is set.
			if (value)
			{
				if (value != m_IsEnabled)
				{
					m_Timer = 0f;

					UpdateSwing();
				}
			}
			else if (m_ResetRotationOnDisable)
			{
				transform.rotation = m_OriginalRotation;
			}

			m_IsEnabled = value;
		}
	}

	public bool IsPaused
	{
		get { return m_IsPaused; }
		set { m_IsPaused = value; }
	}

	private void Awake()
	{
		m_OriginalRotation = transform.rotation;

		IsEnabled = m_PlayOnAwake;
	}

	private void Update()
	{
		if (PauseManager.Instance.IsPaused)
			return;
			
		if (m_IsEnabled && !m_IsPaused)
		{
			UpdateSwing();
		}
	}

	private void UpdateSwing()
	{
		m_Timer += Time.deltaTime * m_Speed;
		// Sine mapped to 0..1: timer 0 gives 0.5, mid-range; one full swing takes 2π / m_Speed
		// seconds.
		float alpha = (Mathf.Sin(m_Timer) + 1f) / 2f;

		float angle = Mathf.Lerp(m_SwingAngleRange.x, m_SwingAngleRange.y, alpha);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, angle);
	}
}
