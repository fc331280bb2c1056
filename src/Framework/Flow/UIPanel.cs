using UnityEngine;

/// <summary>
/// A piece of UI that slides between its shown position (where it sits when initialized) and its hidden position
/// (shown position + m_HiddenPositionDiff), and reports the end of each slide through PanelAnimationComplete.
/// </summary>
public class UIPanel : MonoBehaviour
{
	#region Delegates

	/// <param name="isHidden">True when the panel has just been hidden, false when it has just been shown.</param>
	public delegate void PanelAnimationCompleteDelegate(bool isHidden);

	#endregion

	#region Public fields

	/// <summary>
	/// Offset from the shown position to the hidden one, in local space.
	/// </summary>
	public Vector3 m_HiddenPositionDiff = Vector3.zero;

	/// <summary>
	/// Length of a slide in seconds.
	/// </summary>
	public float m_AnimationDuration = 0.3f;

	#endregion

	#region Private fields

	private bool m_IsInitialized = false;
	private bool m_IsHidden = false;
	private bool m_IsAnimating = false;

	private Vector3 m_ShownPosition;
	private Vector3 m_StartPosition;
	private Vector3 m_EndPosition;
	private float m_AnimationTime;

	#endregion

	#region Properties

	/// <summary>
	/// Called when a show or hide slide ends.
	/// </summary>
	public PanelAnimationCompleteDelegate PanelAnimationComplete { get; set; }

	/// <summary>
	/// True when the panel is hidden or sliding out.
	/// </summary>
	public bool IsHidden
	{
		get { return m_IsHidden; }
	}

	public bool IsAnimating
	{
		get { return m_IsAnimating; }
	}

	private Vector3 HiddenPosition
	{
		get { return m_ShownPosition + m_HiddenPositionDiff; }
	}

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Awake()
	{
		Initialize();
	}

	protected virtual void Update()
	{
		if (!m_IsAnimating)
		{
			return;
		}

		m_AnimationTime += Time.deltaTime;

		float ratio = m_AnimationDuration > 0f ? Mathf.Clamp01(m_AnimationTime / m_AnimationDuration) : 1f;

		// Ease in and out
		float easedRatio = ratio * ratio * (3f - 2f * ratio);
		transform.localPosition = Vector3.Lerp(m_StartPosition, m_EndPosition, easedRatio);

		if (ratio >= 1f)
		{
			OnAnimationDone();
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Takes the current local position as the shown position. Runs once; later calls do nothing.
	/// </summary>
	public void Initialize()
	{
		if (m_IsInitialized)
		{
			return;
		}

		m_IsInitialized = true;
		m_ShownPosition = transform.localPosition;
	}

	/// <summary>
	/// Slides (or moves at once) the panel to its shown position.
	/// </summary>
	/// <param name="animated">Slide over m_AnimationDuration rather than jump.</param>
	/// <param name="toggleColliders">Enable the colliders under the panel so its buttons can be touched.</param>
	public void Show(bool animated, bool toggleColliders = false)
	{
		Initialize();

		m_IsHidden = false;

		if (toggleColliders)
		{
			SetCollidersEnabled(true);
		}

		MoveTo(m_ShownPosition, animated && gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Slides (or moves at once) the panel to its hidden position.
	/// </summary>
	/// <param name="animated">Slide over m_AnimationDuration rather than jump.</param>
	/// <param name="toggleColliders">Disable the colliders under the panel so nothing hidden can be touched.</param>
	public void Hide(bool animated, bool toggleColliders = false)
	{
		Initialize();

		m_IsHidden = true;

		if (toggleColliders)
		{
			SetCollidersEnabled(false);
		}

		MoveTo(HiddenPosition, animated && gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Puts the panel at its hidden position at once, without calling PanelAnimationComplete.
	/// </summary>
	public void HideImmediate()
	{
		Initialize();

		m_IsAnimating = false;
		m_IsHidden = true;
		transform.localPosition = HiddenPosition;
	}

	#endregion

	#region Private methods

	private void MoveTo(Vector3 position, bool animated)
	{
		m_StartPosition = transform.localPosition;
		m_EndPosition = position;
		m_AnimationTime = 0f;

		if (animated && m_AnimationDuration > 0f)
		{
			m_IsAnimating = true;
		}
		else
		{
			transform.localPosition = position;
			OnAnimationDone();
		}
	}

	private void OnAnimationDone()
	{
		m_IsAnimating = false;
		transform.localPosition = m_EndPosition;

		if (PanelAnimationComplete != null)
		{
			PanelAnimationComplete(m_IsHidden);
		}
	}

	private void SetCollidersEnabled(bool isEnabled)
	{
		foreach (Collider2D collider in GetComponentsInChildren<Collider2D>(true))
		{
			collider.enabled = isEnabled;
		}

		foreach (Collider collider in GetComponentsInChildren<Collider>(true))
		{
			collider.enabled = isEnabled;
		}
	}

	#endregion
}
