/*
 * Turns touch events into strokes on the inherited drawing canvas. In Start it registers a
 * TouchableComponent, which forwards the begin, move and end phases to the ITouchable methods
 * here. Per-finger arrays, sized in Awake from TouchManager's maximum touch count and indexed by
 * fingerId, hold each finger's last canvas position, its world positions and whether its last
 * sample fell inside the texture, so each finger draws its own line. A touch begin resolves the
 * camera and draws a dot at the touch point. A move draws a straight or smooth segment from the
 * last point to the new one. Every phase notifies observers.
 */
using UnityEngine;

namespace TelraTia.Drawing
{
	public class TouchableCanvas : Canvas, ITouchable {

		[Header("Touchable")]
		public TouchHandler.Priority			m_TouchPriority				= TouchHandler.Priority.Lowest;
		public bool								m_SwallowsTouches			= false;
		public bool								m_HandleMultipleTouch		= true;
		[Tooltip("Functionality only available when HandleMultipleTouch is TRUE.")]
		public bool								m_CancelPreviousTouches		= true;
		/// <summary>
		/// A null or empty key selects the main camera; any other key is looked up in
		/// CameraManager. The camera is resolved on the first touch begin and then kept.
		/// </summary>
		public string							m_CameraKey					= null;
		/// <summary>
		/// Added in world space after the screen point is converted, before the point is mapped
		/// onto the texture.
		/// </summary>
		public Vector2							m_TouchOffset				= Vector2.zero;

		[SerializeField]
		protected bool							m_IsEnabled					= true;

		protected	TouchableComponent			m_TouchableComponent		= null;
		/// <summary>
		/// Scratch buffers reused by ToTexturePosition, one slot per finger.
		/// </summary>
		protected	Vector3[]					m_ScreenPositions			= null;
		protected	Vector3[]					m_TexturePositions			= null;
		protected	Vector2[]					m_LastCanvasPositions		= null;
		protected	Vector3[]					m_LastTouchPositions		= null;
		protected	Vector3[]					m_LastTouchPositionsOfSelectedCamera = null;
		/// <summary>
		/// Lets a stroke that has just left the texture still draw its last segment out to the exit
		/// point.
		/// </summary>
		protected	bool[]						m_WasLastTouchesInsideTexture= null;
		protected	Vector2[]					m_BezierLastDirections		= null;
		protected	Vector2[]					m_LastDirections			= null;
		protected	Camera						m_Camera					= null;

		public bool IsEnabled
		{
			get { return m_IsEnabled; }
			set
			{
				m_IsEnabled = value;
				// Disabling cancels every active touch on the handler; enabling only sets the
				// flag. Before Start there is no component, so only the flag changes.
				if (!m_IsEnabled && m_TouchableComponent != null)
				{
					m_TouchableComponent.getTouchHandler().CancelAllTouches();
				}
			}
		}

		/// <summary>
		/// These single-touch accessors read slot 0, the first finger's entry.
		/// </summary>
		public bool WasLastTouchInsideTexture
		{
			get { return m_WasLastTouchesInsideTexture[0]; }
		}

		public bool WasLastTouchesInsideTexture
		{
			get { return true; }
		}

		public Vector2 LastCanvasPosition
		{
			get { return m_LastCanvasPositions[0]; }
		}

		public Vector3 LastTouchPosition
		{
			get { return m_LastTouchPositions[0]; }
		}

		public Vector3 LastTouchPositionOfSelectedCamera
		{
			get { return m_LastTouchPositionsOfSelectedCamera[0]; }
		}

		protected override void Awake()
		{
			base.Awake();

			// Every per-finger array has this length, so each incoming fingerId must be below it.
			int count = SingletonComponent<TouchManager>.Instance.MaxTouchesCount;

			m_ScreenPositions					= new Vector3[count];
			m_TexturePositions					= new Vector3[count];
			m_LastCanvasPositions				= new Vector2[count];
			m_LastTouchPositions				= new Vector3[count];
			m_LastTouchPositionsOfSelectedCamera= new Vector3[count];
			m_WasLastTouchesInsideTexture		= new bool[count];
			m_BezierLastDirections				= new Vector2[count];
			m_LastDirections					= new Vector2[count];

			for (int i = 0; i < count; i++)
			{
				m_ScreenPositions[i]					= Vector3.zero;
				m_TexturePositions[i]					= Vector3.zero;
				m_LastCanvasPositions[i]				= Vector2.zero;
				m_LastTouchPositions[i]					= Vector3.zero;
				m_LastTouchPositionsOfSelectedCamera[i]	= Vector3.zero;
				m_WasLastTouchesInsideTexture[i]		= false;
				m_BezierLastDirections[i]				= Vector2.zero;
				m_LastDirections[i]						= Vector2.zero;
			}
		}

		protected override void Start()
		{
			base.Start();

			// The true passed here is replaced a few lines below by m_SwallowsTouches.
			m_TouchableComponent														= new TouchableComponent(this, true);
			m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
			m_TouchableComponent.getTouchHandler().m_swallowsTouches					= m_SwallowsTouches;
			m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch				= m_HandleMultipleTouch;
			m_TouchableComponent.getTouchHandler().m_CancelPreviousTouches				= m_CancelPreviousTouches;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (m_TouchableComponent != null)
			{
				// Undoes the registration made in Start; it is skipped when Start never ran.
				m_TouchableComponent.UnregisterTouchComponent();
			}
		}

		/// <summary>
		/// Converts a screen point to texture coordinates for one finger. When either the camera or
		/// m_Renderer is null, it returns (0,0) with isInsideTexture left true. Only x and y of the
		/// screen buffer are written, so its z stays at the zero set in Awake.
		/// </summary>
		public Vector2 ToTexturePosition(Vector2 screenPosition, Camera camera, ref bool isInsideTexture, int fingerId = 0)
		{
			isInsideTexture = true;

			m_TexturePositions[fingerId].x = 0.0f;
			m_TexturePositions[fingerId].y = 0.0f;

			if (camera != null && m_Renderer != null)
			{
				m_ScreenPositions[fingerId].x = screenPosition.x;
				m_ScreenPositions[fingerId].y = screenPosition.y;

				Vector3 worldPosition = camera.ScreenToWorldPoint(m_ScreenPositions[fingerId]);

				// Apply the touch offset to the world position.
				worldPosition = new Vector3(worldPosition.x + m_TouchOffset.x, worldPosition.y + m_TouchOffset.y, worldPosition.z);
				// The out parameter overwrites the true set at the top of the method.
				m_TexturePositions[fingerId] = WorldPositionToTexturePosition(worldPosition, camera, out isInsideTexture);
			}

			return m_TexturePositions[fingerId];
		}

		/// <summary>
		/// Hook for subclasses, called with the canvas position only when a touch begins inside the
		/// texture.
		/// </summary>
		protected virtual void OnTouchBegan(Vector2 position)
		{

		}

		// Event from ITouchable.
		public virtual bool OnTouchBegan(TouchEvent evt)
		{
			// When disabled, false goes back through FingerBegin to the handler and nothing is
			// drawn or recorded.
			if (!IsEnabled)
			{
				return false;
			}

			bool insideTexture = true;

			// The camera is cached on the first begin; OnTouchMoved relies on that cached camera,
			// so a begin must come first.
			if (m_Camera == null)
			{
				if (string.IsNullOrEmpty(m_CameraKey))
				{
					m_Camera = CameraManager.Instance.MainCamera;
				}
				else 
				{
					m_Camera = CameraManager.Instance[m_CameraKey];
				}
			}

			// Two world positions are kept: one through the GUI camera and one through the
			// selected camera.
			m_LastTouchPositions[evt.fingerId] = CameraManager.Instance.GUICamera.ScreenToWorldPoint(evt.position);
			m_LastTouchPositionsOfSelectedCamera[evt.fingerId] = m_Camera.ScreenToWorldPoint(evt.position);

			m_LastCanvasPositions[evt.fingerId] = ToTexturePosition(evt.position, m_Camera, ref insideTexture, evt.fingerId);

			if (insideTexture)
			{
				OnTouchBegan(m_LastCanvasPositions[evt.fingerId]);
				// A line from a point to itself draws the first dot of the stroke.
				RenderLine(m_LastCanvasPositions[evt.fingerId], m_LastCanvasPositions[evt.fingerId]);
			}
			
			m_WasLastTouchesInsideTexture[evt.fingerId] = insideTexture;

			NotifyObservers(TouchableComponent.TouchableComponentState.TouchBegan);

			// Returns true whether or not the touch landed inside the texture.
			return true;
		}

		// Event from ITouchable.
		public virtual void OnTouchMoved(TouchEvent evt)
		{
			bool insideTexture = true;

			// Cases: inside to inside, inside to outside and outside to inside each draw a
			// segment; outside to outside draws nothing.
			Vector2 newPos = ToTexturePosition(evt.position, m_Camera, ref insideTexture, evt.fingerId);

			// Check if we were outside the texture so we dont render outside the texture.
			if (insideTexture || m_WasLastTouchesInsideTexture[evt.fingerId])
			{
				if (m_UseSmoothLine)
				{
					RenderSmoothLine(m_LastCanvasPositions[evt.fingerId], newPos, ref m_BezierLastDirections[evt.fingerId], ref m_LastDirections[evt.fingerId]);

					if (!insideTexture)
					{
						// When the stroke leaves the texture, the smoothing directions are reset
						// so the curve does not carry them across the gap to where the stroke
						// re-enters.
						ResetRenderSmoothLine(ref m_BezierLastDirections[evt.fingerId], ref m_LastDirections[evt.fingerId]);
					}
				}
				else
				{
					RenderLine(m_LastCanvasPositions[evt.fingerId], newPos);
				}
			}

			// The stored state is updated only after drawing, because drawing needs the previous
			// position.
			m_WasLastTouchesInsideTexture[evt.fingerId] = insideTexture;
			m_LastTouchPositions[evt.fingerId] = CameraManager.Instance.GUICamera.ScreenToWorldPoint(evt.position);
			m_LastTouchPositionsOfSelectedCamera[evt.fingerId] = m_Camera.ScreenToWorldPoint(evt.position);
			m_LastCanvasPositions[evt.fingerId] = newPos;

			NotifyObservers(TouchableComponent.TouchableComponentState.TouchMoved);
		}

		// Event from ITouchable.
		public virtual void OnTouchEnded(TouchEvent evt)
		{
			// Ending only notifies observers; the next begin overwrites this finger's slots.
			NotifyObservers(TouchableComponent.TouchableComponentState.TouchEnded);
		}
	}
}
