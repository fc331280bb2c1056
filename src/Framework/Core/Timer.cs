using UnityEngine;

/// <summary>
/// Countdown timer advanced by its owner: call <see cref="Update"/> once a frame. While running it calls
/// <see cref="m_OnUpdate"/> every update and <see cref="m_OnDone"/> once the time has elapsed.
/// </summary>
public class Timer
{
	#region Delegates

	public delegate void OnDone();
	public delegate void OnUpdate();

	#endregion

	#region Public Fields

	/// <summary>
	/// Called once when the timer reaches its end.
	/// </summary>
	public OnDone m_OnDone;

	/// <summary>
	/// Called on every update while the timer runs (including the last one, before m_OnDone).
	/// </summary>
	public OnUpdate m_OnUpdate;

	#endregion

	#region Private Fields

	private float m_StartTime;
	private float m_TimeSpent;
	private bool m_IsStarted;
	private bool m_IsPaused;
	private bool m_IsDone;
	private bool m_IsHandlingPauseManager;

	#endregion

	#region Constructors

	public Timer() : this(0f)
	{
	}

	/// <param name="startTime">Duration of the countdown in seconds.</param>
	public Timer(float startTime)
	{
		m_StartTime = startTime;
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// Duration of the countdown in seconds.
	/// </summary>
	public float StartTime
	{
		get { return m_StartTime; }
		set { m_StartTime = value; }
	}

	/// <summary>
	/// Seconds elapsed since the start; equals StartTime exactly once the timer is done.
	/// </summary>
	public float TimeSpent
	{
		get { return m_TimeSpent; }
	}

	/// <summary>
	/// Elapsed part of the countdown, from 0 at the start to 1 at the end.
	/// </summary>
	public float Ratio
	{
		get
		{
			if (m_StartTime <= 0f)
			{
				return (m_IsStarted || m_IsDone) ? 1f : 0f;
			}
			return Mathf.Clamp01(m_TimeSpent / m_StartTime);
		}
	}

	/// <summary>
	/// True while the timer runs (started, not yet done nor stopped).
	/// </summary>
	public bool IsStarted
	{
		get { return m_IsStarted; }
	}

	/// <summary>
	/// True once the timer reached its end (false again after Start or Stop).
	/// </summary>
	public bool IsDone
	{
		get { return m_IsDone; }
	}

	/// <summary>
	/// When true, the timer does not advance while the game is paused by the PauseManager.
	/// </summary>
	public bool IsHandlingPauseManager
	{
		get { return m_IsHandlingPauseManager; }
		set { m_IsHandlingPauseManager = value; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Starts (or starts again) the countdown from zero with the current StartTime.
	/// </summary>
	public void Start()
	{
		m_TimeSpent = 0f;
		m_IsStarted = true;
		m_IsPaused = false;
		m_IsDone = false;
	}

	/// <summary>
	/// Starts (or starts again) a countdown of <paramref name="startTime"/> seconds.
	/// </summary>
	public void Start(float startTime)
	{
		m_StartTime = startTime;
		Start();
	}

	/// <summary>
	/// Starts the countdown again from zero with the same duration.
	/// </summary>
	public void Restart()
	{
		Start();
	}

	/// <summary>
	/// Stops the countdown without calling m_OnDone.
	/// </summary>
	public void Stop()
	{
		m_IsStarted = false;
		m_IsPaused = false;
		m_IsDone = false;
	}

	/// <summary>
	/// Holds the countdown where it is until <see cref="Resume"/>.
	/// </summary>
	public void Pause()
	{
		if (m_IsStarted)
		{
			m_IsPaused = true;
		}
	}

	/// <summary>
	/// Lets a paused countdown go on.
	/// </summary>
	public void Resume()
	{
		m_IsPaused = false;
	}

	/// <summary>
	/// Advances the countdown by the frame's delta time; calls m_OnUpdate, then m_OnDone when it ends.
	/// </summary>
	public void Update()
	{
		if (!m_IsStarted || m_IsPaused)
		{
			return;
		}

		if (m_IsHandlingPauseManager && !PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused)
		{
			return;
		}

		m_TimeSpent += Time.deltaTime;
		bool isDone = m_TimeSpent >= m_StartTime;
		if (isDone)
		{
			m_TimeSpent = m_StartTime;
		}

		if (m_OnUpdate != null)
		{
			m_OnUpdate();
		}

		// The update callback may have stopped or restarted the timer.
		if (isDone && m_IsStarted && m_TimeSpent >= m_StartTime)
		{
			m_IsStarted = false;
			m_IsDone = true;

			if (m_OnDone != null)
			{
				// The done callback may start the timer again.
				m_OnDone();
			}
		}
	}

	#endregion
}
