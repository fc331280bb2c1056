using UnityEngine;

/// <summary>
/// Sprite-sheet animation: shows its frames one after the other on a SpriteRenderer at a fixed frame rate.
/// The PauseManager pauses the playing ones and resumes them afterwards.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class BudgeAnimatedSprite : MonoBehaviour
{
	#region Serialized Fields

	[SerializeField]
	protected Sprite[] m_Frames = new Sprite[0];
	[SerializeField]
	protected float m_FramesPerSecond = 12f;
	[SerializeField]
	protected bool m_Loop = true;
	[SerializeField]
	protected bool m_PlayOnStart = true;

	#endregion

	#region Private Fields

	private SpriteRenderer m_Renderer;
	private float m_FrameTime;
	private int m_CurrentFrame;
	private bool m_IsPlaying;
	private bool m_IsPaused;

	#endregion

	#region Public Properties

	/// <summary>
	/// True while the animation plays (paused animations are not playing).
	/// </summary>
	public bool IsPlaying
	{
		get { return m_IsPlaying && !m_IsPaused; }
	}

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Awake()
	{
		m_Renderer = GetComponent<SpriteRenderer>();
	}

	protected virtual void Start()
	{
		if (m_PlayOnStart)
		{
			Play();
		}
	}

	protected virtual void Update()
	{
		if (!IsPlaying || m_Frames == null || m_Frames.Length == 0 || m_FramesPerSecond <= 0f)
		{
			return;
		}

		m_FrameTime += Time.deltaTime;
		float frameDuration = 1f / m_FramesPerSecond;
		while (m_FrameTime >= frameDuration && m_IsPlaying)
		{
			m_FrameTime -= frameDuration;
			if (m_CurrentFrame + 1 < m_Frames.Length)
			{
				ShowFrame(m_CurrentFrame + 1);
			}
			else if (m_Loop)
			{
				ShowFrame(0);
			}
			else
			{
				m_IsPlaying = false;
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Plays the animation from its first frame.
	/// </summary>
	public void Play()
	{
		m_IsPlaying = true;
		m_IsPaused = false;
		m_FrameTime = 0f;
		ShowFrame(0);
	}

	/// <summary>
	/// Holds the animation on its current frame.
	/// </summary>
	public void Pause()
	{
		if (m_IsPlaying)
		{
			m_IsPaused = true;
		}
	}

	/// <summary>
	/// Lets a paused animation go on.
	/// </summary>
	public void Resume()
	{
		m_IsPaused = false;
	}

	#endregion

	#region Private Methods

	private void ShowFrame(int frame)
	{
		m_CurrentFrame = frame;
		if (m_Renderer == null)
		{
			m_Renderer = GetComponent<SpriteRenderer>();
		}
		if (m_Renderer != null && m_Frames != null && frame < m_Frames.Length)
		{
			m_Renderer.sprite = m_Frames[frame];
		}
	}

	#endregion
}
