using System;
using UnityEngine;

/// <summary>
/// Eases this object's local position and scale from one value to another over a duration.
/// The animation stops advancing while paused (the PauseManager pauses every InterpolationAnimation).
/// Also gives the eased 0..1 ratio used by the game's own interpolations.
/// </summary>
public class InterpolationAnimation : MonoBehaviour
{
	#region Enums

	public enum EaseInOutType
	{
		Linear,
		Quad,
		QuadEaseIn,
		QuadEaseOut,
	}

	#endregion

	#region Serialized Fields

	[SerializeField]
	protected EaseInOutType m_EaseType = EaseInOutType.Quad;
	[SerializeField]
	protected float m_Duration = 1f;
	[SerializeField]
	protected bool m_PlayOnStart = false;
	[SerializeField]
	protected Vector3 m_FromPosition = Vector3.zero;
	[SerializeField]
	protected Vector3 m_ToPosition = Vector3.zero;
	[SerializeField]
	protected Vector3 m_FromScale = Vector3.one;
	[SerializeField]
	protected Vector3 m_ToScale = Vector3.one;

	#endregion

	#region Private Fields

	private float m_CurrentTime;
	private bool m_IsPlaying;
	private bool m_IsPaused;
	private Action m_OnDone;

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Start()
	{
		if (m_PlayOnStart)
		{
			Play();
		}
	}

	protected virtual void Update()
	{
		if (!m_IsPlaying || m_IsPaused)
		{
			return;
		}

		m_CurrentTime += Time.deltaTime;
		Apply(GetInterpolationRatio(0f, m_Duration, m_CurrentTime, m_EaseType));

		if (m_CurrentTime >= m_Duration)
		{
			m_IsPlaying = false;
			Action onDone = m_OnDone;
			m_OnDone = null;
			if (onDone != null)
			{
				onDone();
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Starts the animation from its beginning.
	/// </summary>
	public void Play(Action onDone = null)
	{
		m_OnDone = onDone;
		m_CurrentTime = 0f;
		m_IsPlaying = true;
		m_IsPaused = false;
		Apply(0f);
	}

	/// <summary>
	/// Holds (true) or lets go on (false) the animation.
	/// </summary>
	public void Pause(bool pause)
	{
		m_IsPaused = pause;
	}

	/// <summary>
	/// The eased ratio (0..1) of <paramref name="currentTime"/> between <paramref name="startTime"/> and <paramref name="endTime"/>.
	/// </summary>
	public static float GetInterpolationRatio(float startTime, float endTime, float currentTime, EaseInOutType easeType)
	{
		float duration = endTime - startTime;
		float t = duration <= 0f ? 1f : Mathf.Clamp01((currentTime - startTime) / duration);

		switch (easeType)
		{
			case EaseInOutType.Quad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseInOutType.QuadEaseIn:
				return t * t;
			case EaseInOutType.QuadEaseOut:
				return 1f - (1f - t) * (1f - t);
			default:
				return t;
		}
	}

	#endregion

	#region Private Methods

	private void Apply(float ratio)
	{
		transform.localPosition = Vector3.LerpUnclamped(m_FromPosition, m_ToPosition, ratio);
		transform.localScale = Vector3.LerpUnclamped(m_FromScale, m_ToScale, ratio);
	}

	#endregion
}
