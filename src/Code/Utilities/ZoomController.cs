using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Zoom controller provides a framework to easily zoom the camera in and out
/// </summary>
public class ZoomController : MonoBehaviour
{
	/// INTERNAL CLASSES

	/// Data about a zoom
	//-------------------------------------------------------------------------
	public class ZoomInfo
	{
		/// <summary>
		/// Target of one zoom. It round-trips through a Hashtable under these keys.
		/// </summary>
		public const string POSITION_KEY = "POSITION";
		public const string ORTHO_SIZE_KEY = "ORTHO_SIZE";
		public const string TIME_KEY = "TIME";

		public const float DEFAULT_ORTHO_SIZE = 384f;
		public const float DEFAULT_ZOOM_TIME = 0.6f;

		public Vector3 Position;
		public float OrthoSize;
		public float Time = DEFAULT_ZOOM_TIME;

		//---------------------------------------------------------------------
		public ZoomInfo(Vector3 targetPosition, float targetOrthoSize, float time = DEFAULT_ZOOM_TIME)
		{
			Position = targetPosition;
			OrthoSize = targetOrthoSize;
			Time = time;
		}

		//---------------------------------------------------------------------
		public void SetTargetDepth(float depth)
		{
			Position.z = depth;
		}

		//---------------------------------------------------------------------
		public void Serialize(Hashtable hashtable)
		{
			if(hashtable == null)
			{
				return;
			}

			// Hashtable.Add throws on an existing key, so the table must not already hold these
			// keys.
			hashtable.Add(POSITION_KEY, Position);
			hashtable.Add(ORTHO_SIZE_KEY, OrthoSize);
			hashtable.Add(TIME_KEY, Time);
		}

		//---------------------------------------------------------------------
		public void Deserialize(Hashtable hashtable)
		{
			if(hashtable == null)
			{
				return;
			}

			if(hashtable.ContainsKey(POSITION_KEY))
			{
				// The stored value must be a boxed Vector3, or the cast throws.
				Position = (Vector3)hashtable[POSITION_KEY];
			}
			if(hashtable.ContainsKey(ORTHO_SIZE_KEY))
			{
				// Read through ToString, so floats, ints or numeric strings all parse. An
				// unparsable value falls back to the default, and a missing key keeps the current
				// value.
				if(!float.TryParse(hashtable[ORTHO_SIZE_KEY].ToString(), out OrthoSize))
				{
					OrthoSize = DEFAULT_ORTHO_SIZE;
				}
			}
			if(hashtable.ContainsKey(TIME_KEY))
			{
				if(!float.TryParse(hashtable[TIME_KEY].ToString(), out Time))
				{
					Time = DEFAULT_ZOOM_TIME;
				}
			}
		}
	}

	private Camera m_ZoomingCamera;
	private ZoomInfo m_ZoomInfo;
	private Action m_OnDone;

	// Used for the interpolation
	private Vector3 m_StartPosition;
	private float m_StartOrthoSize;
	private float m_CurrentTime;
	private bool m_IsRunning;

	//-------------------------------------------------------------------------
	private void Update()
	{
		// While paused the zoom is frozen and its time does not advance.
		if(m_IsRunning && !PauseManager.Instance.IsPaused)
		{
			UpdateZoom();
		}
	}

	/// ZOOM FUNCTIONS

	//-------------------------------------------------------------------------
	public void Zoom(ZoomInfo info, bool immediate = false, Action onDone = null)
	{
		if(m_ZoomingCamera == null)
		{
			m_ZoomingCamera = CameraManager.Instance.MainCamera;
		}

		// Store the zoom info and keep the camera's depth
		m_ZoomInfo = info;
		// The target z is forced to the camera's depth, so zooms never move the camera in z; this
		// changes the caller's info object.
		m_ZoomInfo.SetTargetDepth(m_ZoomingCamera.transform.position.z);

		// Set the done callback
		m_OnDone = onDone;

		// Assigning m_OnDone above replaces any pending callback from an earlier zoom, which then
		// never runs.
		if(immediate)
		{
			// Stop the current motion and move immediately
			m_ZoomingCamera.transform.position = m_ZoomInfo.Position;
			m_ZoomingCamera.orthographicSize = m_ZoomInfo.OrthoSize;
			m_IsRunning = false;

			if(m_OnDone != null)
			{
				m_OnDone();
				m_OnDone = null;
			}
		}
		else
		{
			// Setup current info for the motion
			m_StartPosition = m_ZoomingCamera.transform.position;
			m_StartOrthoSize = m_ZoomingCamera.orthographicSize;
			m_CurrentTime = 0;

			// Start the ui motion based on the ui info
			m_IsRunning = true;
		}
	}

	//-------------------------------------------------------------------------
	private void UpdateZoom()
	{
		// Progress is eased from 0 to 1 over m_ZoomInfo.Time using a quad ease-in-out.
		float progress = InterpolationAnimation.GetInterpolationRatio(0, m_ZoomInfo.Time, m_CurrentTime, InterpolationAnimation.EaseInOutType.Quad);

		// Update the position of the camera and the ortho size
		m_ZoomingCamera.transform.position = Vector3.Lerp(m_StartPosition, m_ZoomInfo.Position, progress);
		m_ZoomingCamera.orthographicSize = Mathf.Lerp(m_StartOrthoSize, m_ZoomInfo.OrthoSize, progress);

		// Update the time
		m_CurrentTime += Time.deltaTime;

		// A Time of zero or below finishes after the first update.
		if(m_CurrentTime >= m_ZoomInfo.Time)
		{
			// All done
			m_IsRunning = false;

			if(m_OnDone != null)
			{
				m_OnDone();
				m_OnDone = null;
			}
		}
	}
}
