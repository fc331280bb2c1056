using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Drop zone handles logic about dropping items in a restricted area.
/// Provides confirmation, cancel and position snap functionality.
/// </summary>
public class DropZone : MonoBehaviour 
{
	/// <summary>
	/// Reference to the item dropped delegate.
	/// </summary>
	/// <param name="item">Item.</param>
	public delegate void ItemDroppedDelegate(DraggableItem item);
	
	/// <summary>
	/// Reference to the item hovering delegate.
	/// </summary>
	/// <param name="item">Draggable Item.</param>
	/// <param name="isHovering">If set to <c>true</c> is hovering.</param>
	public delegate void ItemHoveringDelegate(DraggableItem item, bool isHovering);
	
	/// <summary>
	/// Reference to the drop zone verification delegate.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="acceptance">Acceptance.</param>
	public delegate void VerifyDropZoneDelegate(DraggableItem item, Action<bool> acceptance);
	
	// Const Variables
	private const float BLUR_BUFFER = 80;
	/// <summary>
	/// Only the ARGB32 pair is loaded below; the R8 constants are not read in this class.
	/// </summary>
	private const string R8_RENDER_TEXTURE_RESOURCE_PATH = "Textures/GameScene/Outline_R8";
	private const string R8_ASSOCIATED_SHADER = "Unlit/Outline";
	private const string ARGB32_RENDER_TEXTURE_RESOURCE_PATH = "Textures/GameScene/Outline_ARGB32";
	private const string ARGB32_ASSOCIATED_SHADER = "Unlit/Outline Alpha";

	// Protected Variables
	protected ItemHoveringDelegate m_OnItemHovering = null;
	protected VerifyDropZoneDelegate m_OnDropZoneVerification = null;
	protected ItemDroppedDelegate m_OnItemDropped = null;
	protected ItemDroppedDelegate m_OnItemDroppedFail = null;
	protected bool m_OnDropAccepted;

	// Outline Properties
	[SerializeField]
	[Header("Outline Properties")]
	protected UnityEngine.Camera m_OutlineCamera = null;
	[SerializeField]
	protected Renderer m_OutlineRenderer = null;
	protected RenderTexture m_RenderTexture = null;
	protected int m_OutlineLayer = 0;
    [SerializeField]
    [Tooltip("Set to true if item is moving")]
    private bool m_KeepCameraActive;

	protected bool m_IsActive = true;

	// Hint Properties
	[SerializeField]
	[Header("Hints")]
	private bool m_SupportsFail = true;
	
	/* Item Dragged Delegation */

	/// <summary>
	/// Gets or sets the on verify drop delegate.
	/// </summary>
	/// <value>The on verify drop delegate.</value>
	public VerifyDropZoneDelegate OnDropZoneVerification
	{
		get 
		{
			return m_OnDropZoneVerification;
		}
		set 
		{
			m_OnDropZoneVerification = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the on item dropped delegate.
	/// </summary>
	/// <value>The on item dropped delegate.</value>
	public ItemDroppedDelegate OnItemDropped
	{
		get
		{
			return m_OnItemDropped;
		}
		set 
		{
			m_OnItemDropped = value;
		}
	}
	
	public ItemDroppedDelegate OnItemDroppedFail
	{
		get
		{
			return m_OnItemDroppedFail;
		}
		set 
		{
			m_OnItemDroppedFail = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the on item hovering
	/// </summary>
	/// <value>The on item hovering.</value>
	public ItemHoveringDelegate OnItemHovering
	{
		get
		{
			return m_OnItemHovering;
		}
		set 
		{
			m_OnItemHovering = value;
		}
	}
	
	public bool IsActive
	{
		get
		{
			return m_IsActive;
		}
		set
		{
			m_IsActive = value;
		}
	}
	
	public bool OnDropAccepted
	{
		get
		{
			return m_OnDropAccepted;
		}
	}
	
	public int OutlineLayer
	{
		get
		{
			return m_OutlineLayer;
		}
	}

	public bool SupportsFail
	{
		get
		{
			return m_SupportsFail;
		}
	}

	// Generic Screen Visuals anchor

	[SerializeField]
	protected List<GameObject> m_VisualsAnchors = new List<GameObject>();
	
	// Use this for initialization
	private void Awake () 
	{
		// Disable camera by default
		if(m_OutlineCamera != null)
		{
			m_OutlineCamera.enabled = false;
		}
		
		// Disable renderer by default
		if(m_OutlineRenderer != null)
		{
            m_OutlineRenderer.gameObject.SetActive(false);
            m_OutlineRenderer.enabled = false;
		}
	}

	private void Start ()
	{
		SetUpStart();
	}

	public void SetUpStart ()
	{
		// Low-end devices never build an outline: the camera object is deactivated and
		// SetupOutline is not started.
		if(TieredOptimizationHelper.GetDeviceClass () == TieredOptimizationHelper.eDeviceClass.LOW_END && m_OutlineCamera != null)
		{
			m_OutlineCamera.gameObject.SetActive(false);
		}
		else
		{
			StartCoroutine(SetupOutline());
		}
	}
	
	/// <summary>
	/// Toggles the outline visibility.
	/// </summary>
	/// <param name="isVisible">If set to <c>true</c> is visible.</param>
	public void ToggleOutlineVisibility(bool isVisible)
	{
		// Hiding is always allowed, but showing happens only while m_IsActive is set.
		if(TieredOptimizationHelper.GetDeviceClass () != TieredOptimizationHelper.eDeviceClass.LOW_END)
		{
			if(!isVisible || m_IsActive)
			{
				// Toggle camera
                if (m_OutlineCamera != null && m_KeepCameraActive)
                {
                    m_OutlineCamera.enabled = isVisible;
                }

				// Toggle renderer
				if(m_OutlineRenderer != null)
				{
                    m_OutlineRenderer.gameObject.SetActive(isVisible);
					m_OutlineRenderer.enabled = isVisible;
				}
			}
		}
	}

	/// <summary>
	/// Determines if dropping this item in this zone is accepted
	/// </summary>
	/// <param name="item">Item.</param>
	public void VerifyDrop(DraggableItem item)
	{
		// Set default to be false
		m_OnDropAccepted = false;

		// If not subscriber, use default
		if(OnDropZoneVerification == null)
		{
			// With no subscriber, every item is accepted.
			OnItemAcceptanceDrop(true);
		}
		else
		{
			// Otherwise, hand off to object subscriber
			OnDropZoneVerification(item, OnItemAcceptanceDrop);
		}
	}

	/// <summary>
	/// Determines if an item has been accepted or not
	/// </summary>
	/// <param name="accepted">If set to <c>true</c> accepted.</param>
	protected void OnItemAcceptanceDrop(bool accepted)
	{
		m_OnDropAccepted = accepted;
	}

	/// <summary>
	/// Loads a RenderTexture for the outline effect
	/// </summary>
	protected void LoadRenderTexture()
	{
		// We always want to use the ARGB32 format since R8 is creating an unknown issue on 1024x1024 textures on android devices
		string path = ARGB32_RENDER_TEXTURE_RESOURCE_PATH;
		
		RenderTexture rendTex = Resources.Load<RenderTexture>(path);
		if(rendTex != null)
		{
			// The loaded asset is copied so each drop zone renders into its own texture instead of
			// sharing one.
			m_RenderTexture = Instantiate(rendTex) as RenderTexture;
			m_OutlineRenderer.material.mainTexture = m_RenderTexture;
		}

		if (m_RenderTexture != null)
		{
			m_OutlineCamera.targetTexture = m_RenderTexture;
		}
		else
		{
            // Without a texture the camera has nothing to render into, so both outline objects are
            // deactivated.
            m_OutlineCamera.gameObject.SetActive(false);
            m_OutlineRenderer.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Finds the outline layer given its culling mask
	/// </summary>
	protected void FindOutlineLayer()
	{
		m_OutlineLayer = 0;
		int i = m_OutlineCamera.cullingMask;
		for(i >>= 1; i > 0; ++m_OutlineLayer, i >>= 1);
	}
	
	/// <summary>
	/// Sets up the camera for the outline	
	/// </summary>
	/// <returns>The outline.</returns>
	protected IEnumerator SetupOutline()
	{
		// Error validation
		if(m_OutlineCamera != null && m_OutlineRenderer == null)
		{
			Debug.LogError("Cannot have an outline camera setup without a Renderer to render to!");
		}
		
		if(m_OutlineCamera != null)
		{
			// Required components
			LoadRenderTexture();
			FindOutlineLayer();

			// Optional settings
			if (m_VisualsAnchors.Count > 0)
			{
				// Get all the renderers in all GameObjects
				var rends = new List<Renderer>();
				for (int i = 0; i < m_VisualsAnchors.Count; i++)
				{
					rends.AddRange(m_VisualsAnchors[i].GetComponentsInChildren<Renderer>());
				}
				
				// Adjust all body renderers to be on the outline layer and adjust the renderer's scale to accomodate
				Bounds bounds = new Bounds();
				// Bounds start from the first renderer rather than from a default Bounds at the
				// origin, which would stretch the result toward zero.
				bool firstTime = true;
				foreach(Renderer rend in rends)
				{
					// Outline renderer should be ignored so that it does not include itself in its size calculation
					if(rend != m_OutlineRenderer)
					{
						// Moved onto the outline layer so the outline camera, which culls to that
						// layer, renders them.
						rend.gameObject.layer = OutlineLayer;
						
						if(firstTime)
						{
							// Initial bounds
							firstTime = false;
							bounds = rend.bounds;
						}
						else
						{
							// All other bounds
							bounds.Encapsulate(rend.bounds);
						}
					}
				}
				// The outline quad is the combined bounds plus BLUR_BUFFER on x and y. Example:
				// bounds 200 x 100 give a scale of 280 x 180.
				m_OutlineRenderer.transform.localScale = new Vector3(bounds.size.x + BLUR_BUFFER, bounds.size.y + BLUR_BUFFER, 1);
			}
			
			// Scale camera to size of renderer
			m_OutlineCamera.orthographicSize = (m_OutlineRenderer.transform.localScale.y / 2);
			m_OutlineCamera.aspect = m_OutlineRenderer.transform.localScale.x / m_OutlineRenderer.transform.localScale.y;

			if (m_VisualsAnchors.Count > 0)
			{
				// Adjust outline renderer scale by scale of parent renderer
				Vector3 invertedScale = m_OutlineCamera.transform.lossyScale;
				invertedScale.x = 1 / invertedScale.x;
				invertedScale.y = 1 / invertedScale.y;
				invertedScale.z = 1 / invertedScale.z;
				m_OutlineRenderer.transform.localScale = Vector3.Scale(m_OutlineRenderer.transform.localScale, invertedScale);
			}
			
			// Rendering waits for the end of the frame, after the layer and scale changes above
			// are in place. The camera is then disabled so the image is not re-rendered every
			// frame.
			yield return new WaitForEndOfFrame();
			
			// Render for outline image
			m_OutlineCamera.Render();
			m_OutlineCamera.enabled = false;
		}
	}
}
