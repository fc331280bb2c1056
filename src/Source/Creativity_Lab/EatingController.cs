using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Drawing;
using UnityEngine;

/// <summary>
/// Class to handle the delay between 'eating' a plate and scrolling the conveyor.
/// Makes it so the plate doesn't jump from the customer's hands right away.
/// </summary>
public class EatingController : MonoBehaviour
{
    #region Public Properties
    public CreativityLabCustomer Customer
    {
        get
        {
            return m_CurrentCustomer;
        }
    }

    public PlateScrollDataItem PlateDataItem
    {
        get
        {
            return m_PlateDataItem;
        }
    }
    #endregion

    #region Fields
    [SerializeField]
    [Header("Food")]
    private Camera m_RenderCamera = null;

    [SerializeField]
    [Header("Eating")]
    private EatingCanvas m_EatingCanvas = null;

    [SerializeField]
    private Renderer m_EatingRenderer = null;

    [SerializeField]
    private CanvasEvaluation m_EatingCanvasEvaluation = null;

    [SerializeField]
    private float m_DistanceBetweenBites = 30f;

    [SerializeField]
    private float m_DelayBetweenBites = 0.35f;

    private const float SCREENSHOT_DEPTH = -50f;  // up from camera
    
    private Action<EatingController> m_OnEatingComplete;

    private Vector3 m_TopLeft;
    private Vector3 m_BottomRight;
    private Vector3 m_Cursor;

    private CreativityLabCustomer m_CurrentCustomer = null;
    private PlateScrollDataItem m_PlateDataItem = null;
    private RenderTexture m_RenderTexture = null;
    #endregion

    #region MonoBehviours
    /// <summary>
    /// Initializes the EatingController.
    /// </summary>
    private void Awake()
    {
        // The canvas is parked at y 1000, out of view, until SetupEating moves it over the plate.
        // BeginEating parks it there again afterwards.
        m_EatingCanvas.transform.position = new Vector3(m_EatingCanvas.transform.position.x,1000 ,m_EatingCanvas.transform.position.z);
        // The camera renders only during the single frame in SetupEating.
        m_RenderCamera.enabled = false;
    }

    /// <summary>
    /// Removes subscribers.
    /// </summary>
    private void OnDestroy()
    {
        m_OnEatingComplete = null;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes the EatingController with a customer and a plate.
    /// </summary>
    public void Initialize(CreativityLabCustomer customer, PlateScrollDataItem plateDataItem)
    {
        m_CurrentCustomer = customer;
        m_PlateDataItem = plateDataItem;
    }

    /// <summary>
    /// Starts the eating sequence, takes a screenshot of the edible slot that can be eaten.
    /// Triggers eating animation on the creativity lab customer.
    /// </summary>
    public void BeginEatingSequence(Action<EatingController> onEatingComplete)
    {
        m_OnEatingComplete = onEatingComplete;
        StartCoroutine(SetupEating());
    }

    /// <summary>
    /// Resets the internal variables to make room for the next berrykin custom creation.
    /// </summary>
    public void Reset()
    {
        // Cleared so the pooled controller no longer matches the old customer in the manager's
        // lookups.
        m_CurrentCustomer = null;
        m_PlateDataItem = null;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Coroutine for taking a screenshot of the correct edible slot (to eat from), finding proper eating area, masking food, and setting up bite collider.
    /// 
    /// Triggers the actual eating procedure when everything is ready.
    ///  
    /// Will pass a callback in case the required objects are not available, to
    /// continue the conveyor (otherwise it will never scroll again)
    /// </summary>
    private IEnumerator SetupEating()
    {
        // If any required object is missing or the slot is empty, the completion callback runs
        // immediately, so the manager still celebrates and can resume scrolling.
        if (m_RenderCamera != null
            && m_PlateDataItem != null && m_PlateDataItem.IsSlotFilled
            && m_EatingRenderer != null && m_EatingCanvasEvaluation != null && m_EatingCanvas != null)
        {
            // clear canvas texture
            m_EatingCanvas.Clear();

            // reset tracing evaluation
            m_EatingCanvasEvaluation.Reset();

            // find bounds of the baked layer
            Bounds bounds = m_PlateDataItem.MiddleRenderer.bounds;

            // transform render camera
            m_RenderCamera.transform.position = new Vector3(m_PlateDataItem.TreatAnchor.transform.position.x, m_PlateDataItem.TreatAnchor.transform.position.y + (bounds.size.y / 2), SCREENSHOT_DEPTH);
            // An orthographic size of half the height frames exactly the bounds height, and the
            // aspect matches the width. For example, bounds of 200 by 100 give size 50 and aspect
            // 2.
            m_RenderCamera.orthographicSize = bounds.size.y / 2;
            m_RenderCamera.aspect = bounds.size.x / bounds.size.y;

            // create render texture
            int renderWidth = Mathf.ClosestPowerOfTwo((int)bounds.size.x);
            // Each extent is rounded to the nearest power of two, e.g. 200 becomes 256 and 100
            // becomes 128, so the texture aspect can differ from the bounds.
            int renderHeight= Mathf.ClosestPowerOfTwo((int)bounds.size.y);
            m_RenderTexture = new RenderTexture(renderWidth,renderHeight,0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            m_RenderTexture.Create();

            // A separate texture for the eating canvas to draw into, distinct from the captured
            // image.
            RenderTexture renderTex = new RenderTexture(renderWidth,renderHeight,0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            renderTex.Create();
            m_EatingCanvas.CanvasTexture = renderTex;

            // assign texture to camera and bite renderer
            m_RenderCamera.targetTexture = m_RenderTexture;
            m_RenderCamera.enabled = true;
            m_EatingRenderer.material.SetTexture("_SrcTex", m_RenderTexture);

            // wait one frame for texture to process
            yield return new WaitForEndOfFrame();

            // scale eating renderer
            m_EatingRenderer.transform.localScale = new Vector3(m_RenderCamera.orthographicSize * 2 * m_RenderCamera.aspect, m_RenderCamera.orthographicSize * 2, 1f);
            // Places the canvas at the camera center and at the plate layer depth. The renderer
            // scale above is 2 * size * aspect by 2 * size, which is the full bounds.
            m_EatingCanvas.transform.position = new Vector3(m_RenderCamera.transform.position.x, m_RenderCamera.transform.position.y, m_PlateDataItem.MiddleRenderer.transform.position.z);

            // disable camera
            m_RenderCamera.enabled = false;

            // hide original treat
            m_PlateDataItem.HideEdibleLayers();

            // update eating canvas
            BoxCollider2D collider = m_EatingCanvas.GetComponent<BoxCollider2D>();
            if (collider == null) collider = m_EatingCanvas.gameObject.AddComponent<BoxCollider2D>();
            // The collider covers the same area as the scaled renderer.
            collider.size = m_EatingRenderer.transform.localScale;
            m_EatingCanvas.EnableBrushRotation(false);

            // add colliders to the evaluation
            m_EatingCanvasEvaluation.GenerateDynamicCheckpoints(m_EatingCanvas.gameObject);

            // Setup bounds
            SetPositions(m_PlateDataItem.MiddleRenderer.material.mainTexture as Texture2D, bounds.center);

            // start eating
            m_Cursor = m_TopLeft;
            StartCoroutine(BeginEating());
        }
        else
        {
            if (m_OnEatingComplete != null)
            {
                m_OnEatingComplete(this);
                // Cleared after the call, so it runs at most once per BeginEatingSequence.
                m_OnEatingComplete = null;
            }
        }
    }

    /// <summary>
    /// Coroutine that handles the eating of the current plate.
    /// Triggers the moving of the chain.
    /// </summary>
    private IEnumerator BeginEating()
    {
        WaitForSeconds wait = new WaitForSeconds(m_DelayBetweenBites);
        if (m_EatingRenderer != null)
        {
            // bite the treat
            m_Cursor.y += m_DistanceBetweenBites;
            // The cursor is raised one step first because the loop lowers it before each bite, so
            // the first bite lands on m_TopLeft. For example, with bites 30 apart, top y 100 and
            // bottom y 40, bites land at 100, 70 and 40.
            do
            {
                m_Cursor.y -= m_DistanceBetweenBites;
                yield return wait;
                m_EatingCanvas.Eat(m_Cursor, new Vector3(m_BottomRight.x, m_Cursor.y, m_Cursor.z));
            }
            while (m_Cursor.y > m_BottomRight.y && !m_EatingCanvasEvaluation.IsCompleted);

            // move the canvas up so you can't observe any leftover visuals from scrape. 
            m_EatingCanvas.transform.position = new Vector3(m_EatingCanvas.transform.position.x, 1000, m_EatingCanvas.transform.position.z);
            
            // callback
            if (m_OnEatingComplete != null)
            {
                // The callback runs before the textures are released.
                m_OnEatingComplete(this);
                m_OnEatingComplete = null;
            }

            // cleanup
            m_RenderTexture.Release();
            m_RenderTexture = null;

            if(m_EatingCanvas.CanvasTexture != null )
            {
                m_EatingCanvas.CanvasTexture.Release();
                m_EatingCanvas.CanvasTexture = null;
            }

        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Generates a bounds instance that will encapsulate all of the renderers found.
    /// </summary>
    private Bounds GetBounds(Renderer[] renderers, List<Renderer> renderersToIgnore = null)
    {
        // With no eligible renderers, a unit box at the origin is returned. Particle renderers and
        // ignored renderers never contribute.
        Bounds val = new Bounds(Vector3.zero,Vector3.one);
        bool firstSet = true;
        foreach (Renderer rend in renderers)
        {
            if (!(rend is ParticleSystemRenderer))
            {
                if (renderersToIgnore == null || !renderersToIgnore.Contains(rend))
                {
                    if (firstSet)
                    {
                        firstSet = false;
                        val = rend.bounds;

                    }
                    else
                    {
                        val.Encapsulate(rend.bounds);
                    }
                }
            }
        }

        return val;
    }

    /// <summary>
    /// Sets the position for the eating layers.
    /// </summary>
    private void SetPositions(Texture2D tex, Vector3 center)
    {
        // A null or non-Texture2D main texture leaves m_TopLeft and m_BottomRight at their
        // previous values.
        if (tex != null)
        {
            Color[] colors = tex.GetPixels();
            int topUsedRows = 0;
            for (int i = 0; i < colors.Length; i++)
            {
                if (colors[i].a > 0f)
                {
                    // GetPixels lists rows from bottom to top, so this ends as the highest row
                    // that has any alpha. A fully transparent texture leaves it at 0.
                    topUsedRows = (i / tex.width);
                }
            }

            m_TopLeft = center;
            m_TopLeft.x -= (tex.width / 2f);
            // Texture pixels are used directly as world units. For example, a texture 128 high
            // centered at y 0 with top opaque row 100 gives a top of -64 + 100 = 36.
            m_TopLeft.y += (-(float)tex.height / 2f) + topUsedRows;

            m_BottomRight = center;
            m_BottomRight.x += (tex.width / 2f);
            m_BottomRight.y -= (tex.height / 2f);
        }
    }
    #endregion
}
