/*
 * Singleton that covers and uncovers the screen with a full-screen overlay whose shader cuts a
 * circular hole around an origin. HideScreen enters FADING_IN and shrinks the hole from the radius
 * that reaches the farthest screen corner toward Parameters.Radius. ShowScreen enters FADING_OUT
 * and grows it back out to that corner radius. While either state is active, Update drives
 * FadeUpdate, which eases radius, origin, color and alpha on the overlay material until
 * m_TotalFadeTime has elapsed. OnScreenHidden or OnScreenShown then restores the plain shader,
 * sets the final state, restores touches and runs the stored callback once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CircleTransitionManager : SingletonComponent<CircleTransitionManager>
{
    public const string TRANSITION_ORIGIN_KEY = "TransitionOrigin";

    /// <summary>
    /// Written back to the main camera after every hide, whatever size it had been given.
    /// </summary>
    private const float DEFAULT_ORTHOGRAPHIC_SIZE = 384.0f;
    private const string DEFAULT_SHADER = "TelraTia/Unlit Transparent";
    private const string TRANSITION_SHADER = "TelraTia/Circle Transition";
    private const string RESOLUTION_PROPERTY = "_Resolution";
    private const string ORIGIN_PROPERTY = "_Origin";
    private const string RADIUS_PROPERTY = "_Radius";
    private const string FUZZ_RATIO_PROPERTY = "_FuzzRatio";
    private const int SCALE_BUFFER = 10;      // Added as a border to account for focusing on an object offscreen

    [Header("Overlay")]
    [SerializeField] protected GameObject m_Overlay = null;

    [Header("Transition Info")]
    [SerializeField] protected float m_TotalFadeTime = 0.75f;
    /// <summary>
    /// HideScreen and ShowScreen overwrite this from Parameters.Color, so the inspector value only
    /// lasts until the first transition; SetDefaultShader paints the solid overlay with it.
    /// </summary>
    [SerializeField] protected Color m_FadeColor = Color.black;
    [SerializeField] protected InterpolateValue.EaseType m_FadeInEaseType = InterpolateValue.EaseType.QuadIn;
    [SerializeField] protected InterpolateValue.EaseType m_FadeOutEaseType = InterpolateValue.EaseType.QuadOut;
    [Range(0.0f, 1.0f)]
    [SerializeField] [Tooltip("The ratio of the radius will be fuzzy along the circles edge.")] protected float m_EdgeFuzzRatio = 0.1f;

    [Header("Transition Audio")]
    [SerializeField] protected AudioClip m_TransitionOutOfScene = null;
    [SerializeField] protected AudioClip m_TransitionIntoScene = null;

    /// <summary>
    /// Instance material taken from the overlay's first child Renderer in Initialize; Update does
    /// nothing while it is null.
    /// </summary>
    private Material m_OverlayMaterial = null;

    /// <summary>
    /// FADED_OUT means the overlay is hidden and the scene is visible; FADED_IN means the screen is
    /// covered.
    /// </summary>
    private eTransitionState m_State = eTransitionState.FADED_OUT;
    private Vector2 m_TransitionOrigin = Vector2.zero;
    private float m_StartRadius = 0.0f;
    /// <summary>
    /// An end radius of 0 on a hide closes the hole completely, which OnScreenHidden treats as
    /// fully covered.
    /// </summary>
    private float m_EndRadius = 0.0f;

    private bool m_FadeToAlpha = false;
    private float m_StartAlpha = 1.0f;
    private float m_EndAlpha = 1.0f;

    private bool m_FadeToColor = false;
    private Color m_StartColor = Color.black;

    /// <summary>
    /// When set, the fade starts from the radius already in the shader and leaves the shader origin
    /// where it is, so a new fade continues from an interrupted one.
    /// </summary>
    private bool m_ContinueTransition = false;

    private float m_CurrentFadeTime = 0.0f;

    /// <summary>
    /// Replaced by each HideScreen or ShowScreen call and cleared after it runs.
    /// </summary>
    private System.Action m_OnDone = null;

    public bool InTransition
    {
        get
        {
            return m_State == eTransitionState.FADING_IN || m_State == eTransitionState.FADING_OUT;
        }
    }

    public eTransitionState State
    {
        get
        {
            return m_State;
        }
        set
        {
            // Writes the state directly, without touching the shader, overlay or touch handling.
            m_State = value;
        }
    }

    private void Update()
    {
        if (m_OverlayMaterial != null)
        {
            switch (m_State)
            {
            case eTransitionState.FADING_IN:
            case eTransitionState.FADING_OUT:
                this.FadeUpdate();
                break;
            }
        }
    }

    public void HideScreen(System.Action onDone = null)
    {
        this.HideScreen(new Parameters(), onDone);
    }

    /// <summary>
    /// If the screen is already FADED_IN, this completes at once; otherwise it sets up the
    /// shrinking circle, and Update finishes it.
    /// </summary>
    public void HideScreen(Parameters parameters, System.Action onDone = null)
    {
        // Runs before the early-out check, so even the immediate path leaves input off until
        // OnScreenHidden decides.
        m_Overlay.gameObject.SetActive(true);
        TouchManager.Instance.IsHandlingTouches = false;
        m_OnDone = onDone;

        if (m_State == eTransitionState.FADED_IN)
        {
            // Nothing to do, return early
            this.OnScreenHidden();
        }
        else
        {
            // Scale overlay to fit screen
            this.ScaleOverlayToScreenSize();

            // Reset timer
            m_CurrentFadeTime = 0.0f;

            // Micellaneous Parameters
            m_ContinueTransition = parameters.Continue;

            // Set transition origin
            m_TransitionOrigin = parameters.Origin;

            // Set transition radius
            m_StartRadius = m_ContinueTransition ? this.GetShaderRadius() : this.CalculateFadedOutRadius();
            // With default Parameters the radius is 0, so the circle closes completely.
            m_EndRadius = parameters.Radius;

            // Set transition color
            parameters.Color.a = m_OverlayMaterial.color.a;
            // The line above writes into the caller's Parameters object, keeping the current
            // overlay alpha because alpha is driven separately below.
            m_FadeToColor = parameters.FadeToColor;
            // With FadeToColor the color eases from the overlay's current color to the target;
            // otherwise it starts at the target and stays there.
            m_StartColor = m_FadeToColor ? m_OverlayMaterial.color : parameters.Color;
            m_FadeColor = parameters.Color; // To be used if we start fading before anywhere else (ie. transitioning following a Flow Transition)

			// Set shader and related values
            this.SetTransitionShader();
            // Pushes the origin, the start radius and the overlay scale set above into the shader,
            // so those must be assigned first.
            this.SetTransitionValues();

            // Set alpha
            m_FadeToAlpha = parameters.FadeToAlpha;
            // Without FadeToAlpha, the start and end alpha are equal, so alpha jumps straight to
            // parameters.Alpha.
            m_StartAlpha = m_FadeToAlpha ? m_OverlayMaterial.color.a : parameters.Alpha;
            m_EndAlpha = parameters.Alpha;
            this.SetOverlayTransparency(m_StartAlpha);

            // Play audio
            AudioManager.Instance.PlayUISFX(m_TransitionOutOfScene, true);

            // Begin transition
            m_State = eTransitionState.FADING_IN;
        }
    }

    /// <summary>
    /// Skips the animation; the result depends on the m_EndRadius left by the last hide. A value of
    /// 0 gives an opaque FADED_IN overlay; otherwise touches are only re-enabled.
    /// </summary>
    public void HideScreenImmediate()
    {
        m_Overlay.gameObject.SetActive(true);
        this.OnScreenHidden();
    }

    public void ShowScreen(System.Action onDone = null)
    {
        this.ShowScreen(new Parameters(), onDone);
    }

    /// <summary>
    /// Grows the hole from Parameters.Radius (or the current shader radius when continuing) out to
    /// the corner radius; if already FADED_OUT, it completes at once.
    /// </summary>
    public void ShowScreen(Parameters parameters, System.Action onDone = null)
    {
        m_OnDone = onDone;
        TouchManager.Instance.IsHandlingTouches = false;

        if (m_State == eTransitionState.FADED_OUT)
        {
            // Nothing to do, return early
            this.OnScreenShown();
        }
        else
        {
            // Scale overlay to fit screen
            this.ScaleOverlayToScreenSize();

            // Reset timer
            m_CurrentFadeTime = 0.0f;

            // Micellaneous Parameters
            m_ContinueTransition = parameters.Continue;

            // Set transition origin
            m_TransitionOrigin = parameters.Origin;

            // Set transition radius
            m_StartRadius = parameters.Continue ? this.GetShaderRadius() : parameters.Radius;
            // Computed after m_TransitionOrigin is set, because the chosen corner depends on the
            // origin's quadrant.
            m_EndRadius = this.CalculateFadedOutRadius();

            // Set transition color
            parameters.Color.a = m_OverlayMaterial.color.a;
            m_FadeToColor = parameters.FadeToColor;
            m_StartColor = m_FadeToColor ? m_OverlayMaterial.color : parameters.Color;
            m_FadeColor = m_ContinueTransition ? m_OverlayMaterial.color : parameters.Color; // To be used if we stop fading before we get to the end of the transition (ie. when one ends and another begins immediately)

			// Set shader and related values
            this.SetTransitionShader();
            this.SetTransitionValues();

            // Set alpha
            m_FadeToAlpha = parameters.FadeToAlpha;
            m_StartAlpha = m_FadeToAlpha ? m_OverlayMaterial.color.a : parameters.Alpha;
            // When continuing, alpha stays at the overlay's current value instead of moving to
            // parameters.Alpha.
            m_EndAlpha = m_ContinueTransition ? m_OverlayMaterial.color.a : parameters.Alpha;
            this.SetOverlayTransparency(parameters.Alpha);

            // Play audio
            AudioManager.Instance.PlayUISFX(m_TransitionIntoScene, true);

            // Begin transition
            m_State = eTransitionState.FADING_OUT;
        }
    }

    /// <summary>
    /// Hides the overlay, restores touches and resets to FADED_OUT without animating.
    /// </summary>
    public void ShowScreenImmediate()
    {
        this.OnScreenShown();
    }

    /// <summary>
    /// SetOverlayColor keeps the material's current alpha, so only the RGB of the given color takes
    /// effect.
    /// </summary>
    public void SetStartColor(Color color)
    {
        m_StartColor = color;
        this.SetOverlayColor(m_StartColor);
    }

    protected override void Initialize()
    {
        base.Initialize();
        // Keeps the manager and its overlay alive across scene loads, so a hide can span a scene
        // change.
        DontDestroyOnLoad(this.gameObject);

        // Set up references
        if (m_Overlay != null)
        {
            Renderer renderer = m_Overlay.GetComponentInChildren<Renderer>();
            m_OverlayMaterial = renderer != null ? renderer.material : null;
            if (m_OverlayMaterial != null)
            {
                // Alpha 0 keeps the overlay invisible, matching the starting FADED_OUT state.
                this.SetDefaultShader(0.0f);
            }
        }
    }

    /// <summary>
    /// UpdateRatios uses the timer from before this frame's increment. Once the clamped timer
    /// reaches m_TotalFadeTime, the next frame calls OnFadeDone instead. For example, with a total
    /// of 0.75 and a frame time of 0.3, ratios update at 0.3 and 0.6, the timer reaches 0.75, and
    /// the following frame finishes.
    /// </summary>
    private void FadeUpdate()
    {
        if (m_CurrentFadeTime < m_TotalFadeTime)
        {
            // Update parameters
            if (m_CurrentFadeTime > 0.0f)
            {
                this.UpdateRatios();
            }

            m_CurrentFadeTime = Mathf.Min(m_CurrentFadeTime + Time.deltaTime, m_TotalFadeTime);
        }
        else
        {
            // Fade finished, return early to make sure none of our code is accidentally running
            this.OnFadeDone();
        }
    }

    private void OnFadeDone()
    {
        switch (m_State)
        {
        case eTransitionState.FADING_IN:
            this.OnScreenHidden();
            break;
        case eTransitionState.FADING_OUT:
            this.OnScreenShown();
            break;
        }
    }

    /// <summary>
    /// A hide whose radius closes to 0 becomes an opaque default-shader overlay in the FADED_IN
    /// state; any other end radius leaves the partial hole on screen and gives touches back.
    /// </summary>
    private void OnScreenHidden()
    {
        if (m_EndRadius == 0.0f)
        {
            this.SetDefaultShader(1.0f);
            m_State = eTransitionState.FADED_IN;
        }
        else
        {
            TouchManager.Instance.IsHandlingTouches = true;
        }

        // Reset ortho size back to its max value if it's been changed
        CameraManager.Instance.MainCamera.orthographicSize = CircleTransitionManager.DEFAULT_ORTHOGRAPHIC_SIZE;

        // Execute our callback
        if (m_OnDone != null)
        {
            m_OnDone();
            m_OnDone = null;
        }
    }

    private void OnScreenShown()
    {
        // Deactivating the overlay is what actually uncovers the scene; the shader reset below
        // prepares the overlay for the next hide.
        m_Overlay.gameObject.SetActive(false);
        TouchManager.Instance.IsHandlingTouches = true;

        this.SetDefaultShader(0.0f);
        m_State = eTransitionState.FADED_OUT;

        // Execute our callback
        if (m_OnDone != null)
        {
            m_OnDone();
            m_OnDone = null;
        }

        // Attempt garbage collection
        this.StartCoroutine(UnloadUnused());
    }

    private void UpdateRatios()
    {
        switch (m_State)
        {
        case eTransitionState.FADING_IN:
            this.UpdateFadeInRatios();
            break;
        case eTransitionState.FADING_OUT:
            this.UpdateFadeOutRatios();
            break;
        }
    }

    private void UpdateFadeInRatios()
    {
        // The eased factor is the lerp amount for every property below, so the ease type shapes
        // radius, origin, color and alpha alike.
        float value = InterpolateValue.GetValue(m_FadeInEaseType, m_CurrentFadeTime / m_TotalFadeTime, 1.0f, 0.0f);

        // Radius
        this.UpdateShaderRadius(Mathf.Lerp(m_StartRadius, m_EndRadius, value));

        // Origin
        if (!m_ContinueTransition)
        {
            // The origin is scaled by the same factor, moving it between the screen centre (zero)
            // and m_TransitionOrigin.
            this.UpdateShaderOrigin(m_TransitionOrigin * value);
        }

        // Color
        if (m_FadeToColor)
        {
            this.SetOverlayColor(Color.Lerp(m_StartColor, m_FadeColor, value));
        }

        // Alpha
        if (m_FadeToAlpha)
        {
            this.SetOverlayTransparency(Mathf.Lerp(m_StartAlpha, m_EndAlpha, value));
        }
    }

    private void UpdateFadeOutRatios()
    {
        float value = InterpolateValue.GetValue(m_FadeOutEaseType, m_CurrentFadeTime / m_TotalFadeTime, 1.0f, 0.0f);

        // Radius
        this.UpdateShaderRadius(Mathf.Lerp(m_StartRadius, m_EndRadius, value));

        // Origin
        if (!m_ContinueTransition)
        {
            // This uses the complement of the factor, so the origin heads the opposite way to the
            // fade-in.
            this.UpdateShaderOrigin(m_TransitionOrigin * (1.0f - value));
        }

        // Color
        if (m_FadeToColor)
        {
            this.SetOverlayColor(Color.Lerp(m_StartColor, m_FadeColor, value));
        }

        // Alpha
        if (m_FadeToAlpha)
        {
            this.SetOverlayTransparency(Mathf.Lerp(m_StartAlpha, m_EndAlpha, value));
        }
    }

    private void SetTransitionValues()
    {
        // Origin & Resolution
        this.UpdateShaderOrigin(m_TransitionOrigin);
        if (m_OverlayMaterial.HasProperty(CircleTransitionManager.RESOLUTION_PROPERTY))
        {
            // Receives the overlay's scale, which is the screen's world size plus SCALE_BUFFER, so
            // ScaleOverlayToScreenSize must run first.
            m_OverlayMaterial.SetVector(CircleTransitionManager.RESOLUTION_PROPERTY, m_Overlay.transform.localScale);
        }

        // Radius
        if (m_OverlayMaterial.HasProperty(CircleTransitionManager.RADIUS_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(CircleTransitionManager.RADIUS_PROPERTY, m_StartRadius);
        }

        // Fuzz ratio
        if (m_OverlayMaterial.HasProperty(CircleTransitionManager.FUZZ_RATIO_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(CircleTransitionManager.FUZZ_RATIO_PROPERTY, m_EdgeFuzzRatio);
        }
    }

    /// <summary>
    /// Picks the screen corner in the quadrant opposite the origin, which is the farthest one, so a
    /// circle of this radius covers the whole screen. For example, with an orthographic size of 384
    /// and aspect 4:3, the corners are ±512, ±384. An origin of (100, -50) picks (-512, 384),
    /// giving a radius of about 750.
    /// </summary>
    private float CalculateFadedOutRadius()
    {
        // Calculate the world size of the screen using the GUI camera
        float height = CameraManager.Instance.GUICamera.orthographicSize * 2.0f;
        float width = CameraManager.Instance.GUICamera.aspect * height;

        // Find the corners of the screen, based on where the origin is
        float cornerX = width / 2.0f;
        float cornerY = height / 2.0f;
        cornerX = m_TransitionOrigin.x >= 0.0f ? -cornerX : cornerX;
        cornerY = m_TransitionOrigin.y >= 0.0f ? -cornerY : cornerY;

        // Calculate distance between selected corner and our origin - This will be out radius
        float distance = Vector2.Distance(new Vector2(cornerX, cornerY), m_TransitionOrigin);
        return distance;
    }

    private void UpdateShaderOrigin(Vector2 origin)
    {
        if (m_OverlayMaterial.HasProperty(CircleTransitionManager.ORIGIN_PROPERTY))
        {
            m_OverlayMaterial.SetVector(CircleTransitionManager.ORIGIN_PROPERTY, origin);
        }
    }

    private void UpdateShaderRadius(float radius)
    {
        if (m_OverlayMaterial != null && m_OverlayMaterial.HasProperty(CircleTransitionManager.RADIUS_PROPERTY))
        {
            m_OverlayMaterial.SetFloat(CircleTransitionManager.RADIUS_PROPERTY, radius);
        }
    }

    private float GetShaderRadius()
    {
        if (m_OverlayMaterial != null && m_OverlayMaterial.HasProperty(CircleTransitionManager.RADIUS_PROPERTY))
        {
            return m_OverlayMaterial.GetFloat(CircleTransitionManager.RADIUS_PROPERTY);
        }
        return 0.0f;
    }

    /// <summary>
    /// Uses the RGB of m_FadeColor with the given alpha, so the last transition's color becomes the
    /// solid cover.
    /// </summary>
    private void SetDefaultShader(float alpha = 1.0f)
    {
        if (m_OverlayMaterial != null)
        {
            m_OverlayMaterial.shader = Shader.Find(CircleTransitionManager.DEFAULT_SHADER);
            Color color = m_FadeColor;
            color.a = alpha;
            m_OverlayMaterial.color = color;
        }
    }

    private void SetTransitionShader()
    {
        if (m_OverlayMaterial != null)
        {
            m_OverlayMaterial.shader = Shader.Find(CircleTransitionManager.TRANSITION_SHADER);
            // This also sets the alpha from m_StartColor; callers then override it with
            // SetOverlayTransparency.
            m_OverlayMaterial.color = m_StartColor;
            this.UpdateShaderRadius(m_StartRadius);
        }
    }

    private void ScaleOverlayToScreenSize()
    {
        float height = CameraManager.Instance.GUICamera.orthographicSize * 2.0f;
        float width = CameraManager.Instance.GUICamera.aspect * height;
        // For example, an orthographic size of 384 at 16:9 gives 1365.3 by 768, scaled to 1375.3
        // by 778.
        m_Overlay.transform.localScale = new Vector3(width + CircleTransitionManager.SCALE_BUFFER, height + CircleTransitionManager.SCALE_BUFFER, 0.0f);
    }

    private void SetOverlayTransparency(float alpha)
    {
        Color color = m_OverlayMaterial.color;
        color.a = alpha;
        m_OverlayMaterial.color = color;
    }

    /// <summary>
    /// Keeps the current alpha so that color and alpha fades can run independently.
    /// </summary>
    private void SetOverlayColor(Color color)
    {
        color.a = m_OverlayMaterial.color.a;
        m_OverlayMaterial.color = color;
    }

    /// <summary>
    /// Coroutine that Unloads any unused assets which are no longer referenced anywhere in memory
    /// </summary>
    /// <returns></returns>
    private IEnumerator UnloadUnused()
    {
        AsyncOperation async = Resources.UnloadUnusedAssets();
        // Yielding on the operation makes GC.Collect wait until the asset unload has finished.
        yield return async;

        // Suggest that the .NET Garbage collector runs
        GC.Collect();
    }

    /// <summary>
    /// Defaults give a black, opaque transition centred on the screen that closes to radius 0.
    /// HideScreen and ShowScreen overwrite Color.a on the instance passed in.
    /// </summary>
    public class Parameters
    {
        // Alpha Settings
        public bool FadeToAlpha = false;
        public float Alpha = 1.0f;

        // Color Settings
        public bool FadeToColor = false;
        public Color Color = Color.black;

        // Origin Settings
        public Vector2 Origin = Vector2.zero;

        // Radius Settings
        public float Radius = 0;

        // Misc. Settings
        public bool Continue = false;
    }

    /// <summary>
    /// The names follow the overlay, not the scene: FADING_IN covers the screen and FADING_OUT
    /// uncovers it.
    /// </summary>
    public enum eTransitionState
    {
        FADED_IN = 0,
        FADING_IN,
        FADED_OUT,
        FADING_OUT
    }
}
