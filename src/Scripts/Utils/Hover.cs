using UnityEngine;

/**
 * Provides methods to make an object "hover" - move back and forward in both the vertical and horizontal axes
 */
public class Hover : MonoBehaviour {
	// Horizontal
	[HeaderAttribute("Horizontal Variables")]
	[SerializeField] protected float m_HorizontalFloatDistance = 0.05f;	// How much the object moves to the left/right
	[SerializeField] protected float m_HorizontalFloatSpeed = 1.0f;		// How quickly the object moves to the left/right
	[SerializeField] protected float m_HorizontalTimeOffset;			// Seeding value so that objects don't move in unison

	// Vertical
	[HeaderAttribute("Vertical Variables")]
	[SerializeField] protected float m_VerticalFloatDistance = 0.05f;	// How much the object moves to the up/down
	[SerializeField] protected float m_VerticalFloatSpeed = 1.0f;		// How quickly the object moves to the up/down
	[SerializeField] protected float m_VerticalTimeOffset;				// Seeding value so that objects don't move in unison

	/// <summary>
	/// Positions are captured in one space and written in the same space, so changing this flag
	/// while hovering makes the object jump.
	/// </summary>
	[SerializeField] protected bool m_UseLocalPosition = true;
	[SerializeField] protected bool m_RevertToInitialPositionOnStop = true;

	// Initialization
	[HeaderAttribute("Initialization Variables")]
	[SerializeField] protected bool m_PlayOnAwake = false;					// Whether or not this component should play automatically
	protected Vector3 m_InitialPosition = Vector3.zero;
	protected Vector3 m_StartPosition;

	// Times
	protected float m_HorizontalFloatTimer;		// Timer used to calculate offset
	protected float m_VerticalFloatTimer;		// Timer used to calculate offset
	
	// Offsets
	protected float m_HorizontalFloatOffset;	// The next value to increment horizontal floating position with
	protected float m_VerticalFloatOffset;		// The next value to increment vertical floating position with

	// Toggle
	protected bool m_IsHovering;

	
	#region Properties
	public float HorizontalFloatDistance
	{
		get { return m_HorizontalFloatDistance; }
		set { m_HorizontalFloatDistance = value; }
	}

	public float HorizontalFloatSpeed
	{
		get { return m_HorizontalFloatSpeed; }
		set { m_HorizontalFloatSpeed = value; }
	}

	public float VerticalFloatDistance
	{
		get { return m_VerticalFloatDistance; }
		set { m_VerticalFloatDistance = value; }
	}

	public float VerticalFloatSpeed
	{
		get { return m_VerticalFloatSpeed; }
		set { m_VerticalFloatSpeed = value; }
	}
	
	public bool IsHovering
	{
		set
		{
			// Acts only on a false-to-true change, so setting true while hovering keeps the
			// current start position and phase.
			if ( value && value != m_IsHovering )
			{
				m_StartPosition = m_UseLocalPosition ? transform.localPosition : transform.position;

				// Starting horizontal phase at PI/2 gives cos = 0, so with zero time offsets both
				// axes begin at the start position.
				m_HorizontalFloatTimer = Mathf.PI/2.0f + m_HorizontalTimeOffset;
				m_VerticalFloatTimer = m_VerticalTimeOffset;

				UpdateHover();
			}
			else if ( !value && m_RevertToInitialPositionOnStop )
			{	
				if ( m_UseLocalPosition )
				{
					// Reverts to the position captured in Awake, not the hover start. This also
					// runs when setting false while already stopped.
					transform.localPosition = m_InitialPosition;
				}
				else
				{
					transform.position = m_InitialPosition;
				}
			}
			m_IsHovering = value;
		}
		
		get { return m_IsHovering; }
	}
	#endregion


	#region Unity flow
	// Use this for initialization
	protected virtual void Awake () {
		// Must be captured before PlayOnAwake starts hovering, so it holds the pre-hover position.
		m_InitialPosition = m_UseLocalPosition ? transform.localPosition : transform.position;
		if ( m_PlayOnAwake ) {
			IsHovering = true;
		}
	}
	
	// Update is called once per frame
	protected virtual void Update () 
	{
		// While paused the timers don't advance, so motion resumes at the same phase.
		if (PauseManager.Instance.IsPaused)
			return;
		
		if ( gameObject.activeSelf && m_IsHovering ) // If the object is active and has floating enabled, update the position
			UpdateHover();
	}
	#endregion
	
	protected virtual void UpdateHover()
	{
		// Calculate times
		m_HorizontalFloatTimer += Time.deltaTime * m_HorizontalFloatSpeed % (2.0f*Mathf.PI);
		m_VerticalFloatTimer += Time.deltaTime * m_VerticalFloatSpeed % (2.0f*Mathf.PI);
		
		// Calculate offsets
		m_HorizontalFloatOffset = m_StartPosition.x + Mathf.Cos(m_HorizontalFloatTimer) * m_HorizontalFloatDistance;
		m_VerticalFloatOffset   = m_StartPosition.y + Mathf.Sin(m_VerticalFloatTimer)   * m_VerticalFloatDistance;

		// Z is left at its current value. Only x and y hover.
		if ( m_UseLocalPosition )
			transform.localPosition = new Vector3(m_HorizontalFloatOffset, m_VerticalFloatOffset, transform.localPosition.z );
		else
			transform.position      = new Vector3(m_HorizontalFloatOffset, m_VerticalFloatOffset, transform.position.z		);
	}
}
