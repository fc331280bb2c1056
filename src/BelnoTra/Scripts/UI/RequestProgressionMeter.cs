/*
 * Drives a progress bar that fills as requests earn hearts. Initialize derives the maximum hearts
 * from the level's customer waves and a completion threshold from level and config values, then
 * sets up the clipping shader and places the completion marker at the right end. OnRequestFilled
 * adds hearts and recomputes a clipping target. LateUpdate then slides the visible right edge
 * toward that target. When the edge reaches the end, the marker is revealed and the glow fades
 * from the incomplete renderer to the complete one. Listeners can subscribe through
 * OnMarkerRevealing and OnClippingTargetUpdated.
 */
using TelraTia.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RequestProgressionMeter : MonoBehaviour
{
    #region Statics
    protected const float PERCENT_TO_RATIO = 0.01f;
    private const string CLIPPING_SHADER_NAME = "TelraTia/Clip Width Alpha";

    private const string CLIPPING_PROPERTY_POSITION_LEFT = "_PositionLeft";
    private const string CLIPPING_PROPERTY_POSITION_RIGHT = "_PositionRight";

    private const string PROGRESSION_STAR_PERCENTAGE_FACTOR_KEY = "ProgressionStarPercentageFactor";
    private const string MAX_PROGRESSION_STAR_PERCENTAGE_KEY = "MaxProgressionStarRatio";
    /// <summary>
    /// Bar fraction per second. A fill from empty to full takes 1 / 0.16 = 6.25 s.
    /// </summary>
    private const float CLIPPING_MOVEMENT_SPEED = 0.16f;
    private const float GLOW_TRANSITION_TIME = 1.0f;
    #endregion

    #region Fields
    protected LevelData m_LevelData;
    [SerializeField]
    [Header("Progress Bar")]
    private Renderer m_ProgressBar;
    [SerializeField]
    private Transform m_LeftClippingLimit;
    [SerializeField]
    private Transform m_CurrentClippingLimit;
    [SerializeField]
    private Transform m_RightClippingLimit;

    [SerializeField]
    [Header("OnComplete")]
    private Renderer m_IncompleteGlow;
    [SerializeField]
    private Renderer m_CompleteGlow;
    [SerializeField]
    private ParticleSystem m_Overflow;

    private PulseAlpha m_Pulse;
    private ProgressionMarker m_CompletionMarker;

	private System.Action<ProgressionMarker> m_OnMarkerRevealing;
	private System.Action m_OnClippingTargetUpdated;

	private int m_MaxProgression;
    private int m_CurrentProgression;
    private float m_CompletionThreshold; //clamped value of milestone daily missions config value (0.0f -> 1.0f)
    private float m_CurrentClippingRatio;
    private float m_ClippingTargetRatio = 0;

    protected bool m_IsAnimating = false;

    /// <summary>
    /// Config overrides for these two values are read in Start. If a key is absent, the value
    /// passed in stays as the default.
    /// </summary>
    private float m_CompletionThresholdFactor = 1.0f;
    private float m_MaxCompletionThreshold = 1.0f;

    /// <summary>
    /// Keeps the original shared material of any renderer given a private copy for partial alpha,
    /// so the original can be put back at full alpha.
    /// </summary>
    private Dictionary<Renderer, Material> m_RendererInitialMaterials = new Dictionary<Renderer, Material>();
    #endregion

    #region Properties
    public System.Action<ProgressionMarker> OnMarkerRevealing
	{
		get { return m_OnMarkerRevealing; }
		set { m_OnMarkerRevealing = value; }
	}
	public System.Action OnClippingTargetUpdated
	{
		get { return m_OnClippingTargetUpdated; }
		set { m_OnClippingTargetUpdated = value; }
	}

	public float CurrentClippingRatio
    {
        get { return m_CurrentClippingRatio; }
    }
    public float TargetClippingRatio
    {
        get { return m_ClippingTargetRatio; }
    }

    protected float CurrentProgression
    {
        // Fraction of all possible hearts earned so far. For example, 12 of 30 gives 0.4.
        get { return 1.0f * m_CurrentProgression / m_MaxProgression; }
    }
    protected bool IsComplete
    {
        get { return CurrentProgression >= m_CompletionThreshold; }
    }

    public bool IsAnimating
    {
        get { return m_IsAnimating; }
    }
    #endregion

    #region Methods
    private void Start()
    {
        m_CompletionThresholdFactor = ConfigurationManager.Instance.GetFloatValue(PROGRESSION_STAR_PERCENTAGE_FACTOR_KEY, m_CompletionThresholdFactor);
        m_MaxCompletionThreshold = ConfigurationManager.Instance.GetFloatValue(MAX_PROGRESSION_STAR_PERCENTAGE_KEY, m_MaxCompletionThreshold);
    }
    protected virtual void LateUpdate()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        // True while the edge moved this frame or the completion marker is mid-reveal.
        m_IsAnimating = UpdateRightClipping() || IsMarkerRevealing();
    }

    public void Initialize(LevelData levelData)
    {
        m_CompletionMarker = GetComponentInChildren<ProgressionMarker>();

        m_LevelData = levelData;
        // The level threshold is a percentage. For example, 80 × 0.01 × factor 1 gives 0.8, which
        // is then capped at the configured maximum.
        m_CompletionThreshold = Mathf.Clamp(m_LevelData.MaxStarThreshold * PERCENT_TO_RATIO * m_CompletionThresholdFactor, 0.0f, m_MaxCompletionThreshold);
        m_CurrentProgression = 0;
        m_MaxProgression = 0;
        if (m_LevelData.CustomerWaves != null)
        {
            for (int i = 0; i < m_LevelData.CustomerWaves.Length; i++)
            {
                CustomerWave wave = m_LevelData.CustomerWaves[i];
                // Each customer in every wave can give at most MaxNumHearts, so the maximum is
                // customers × MaxNumHearts summed over waves.
                m_MaxProgression += wave.Customers.Length * CustomerData.MaxNumHearts;
            }
        }
        else
        {
            Debug.LogWarning("There are no customer waves defined for this level!");
        }

        // Must follow the maximum and threshold computations, because the starting target derives
        // from them.
        SetupProgressionBar();

        // Ratio 1 places the completion marker on the right limit, where the bar counts as full.
        PositionProgressionMarker(m_CompletionMarker, 1.0f);

        UpdateAlpha(m_IncompleteGlow, 1.0f);
        UpdateAlpha(m_CompleteGlow, 0.0f);
        if (m_CompleteGlow != null)
        {
            m_Pulse = m_CompleteGlow.GetComponent<PulseAlpha>();
            if(m_Pulse != null)
            {
                m_Pulse.Initialize();
            }
        }

        // Hook for subclasses. It runs after the base setup is complete.
        Initialize();
    }

    public void OnRequestFilled(int nbHearts)
    {
        m_CurrentProgression += nbHearts;
        OnProgressionUpdated();
    }
    public virtual void FillToNextProgression()
    {
        // Only the counter changes here. UpdateRightClippingTarget is not called.
        m_CurrentProgression = m_MaxProgression;
    }

    public virtual int GetMeterProgression()
    {
        if (IsComplete)
        {
            return 1;
        }
        return 0;
    }

    protected virtual void Initialize() { }

    protected virtual void OnProgressionUpdated()
    {
        UpdateRightClippingTarget();
    }

    protected void RevealMarker(ProgressionMarker markerToReveal)
    {
        markerToReveal.Reveal();
        if (m_OnMarkerRevealing != null)
        {
            m_OnMarkerRevealing(markerToReveal);
        }
    }
    protected float GetAdjustedRatio(float ratio)
    {
        // Rescales progress so that reaching the threshold fills the bar. For example, 0.4 / 0.8
        // gives 0.5.
        return ratio / m_CompletionThreshold;
    }
    protected int GetProgressRequiredForNextThreshold(float ratio)
    {
        // Hearts still needed to reach ratio × threshold of the maximum. With ratio 1, threshold
        // 0.8, maximum 30 and 12 earned, ceil(24) − 12 gives 12.
        return Mathf.CeilToInt(ratio * m_CompletionThreshold * m_MaxProgression) - m_CurrentProgression;
    }
    protected void PositionProgressionMarker(ProgressionMarker marker, float ratio)
    {
        // Only x moves. The marker sits at ratio of the way from the left limit to the right
        // limit.
        float markerOffset = (m_RightClippingLimit.position.x - m_LeftClippingLimit.position.x) * ratio;
        Vector3 markerPosition = marker.transform.position;
        markerPosition.x = m_LeftClippingLimit.transform.position.x + markerOffset;
        marker.transform.position = markerPosition;
    }
    protected void UpdateRightClippingTarget()
    {
        // Clamped so that progress beyond the threshold still stops at a full bar.
        m_ClippingTargetRatio = Mathf.Clamp01(GetAdjustedRatio(CurrentProgression));
		if( m_OnClippingTargetUpdated != null )
		{
			m_OnClippingTargetUpdated();
		}
    }
    protected bool UpdateRightClipping()
    {
        bool isAnimating = false;
        if (m_CurrentClippingRatio < m_ClippingTargetRatio)
        {
            // Advances at most 0.16 per second and never overshoots the target. The edge is only
            // ever moved forward.
            m_CurrentClippingRatio = Mathf.Min(m_ClippingTargetRatio, m_CurrentClippingRatio + Time.deltaTime * CLIPPING_MOVEMENT_SPEED);
            m_CurrentClippingLimit.transform.position = Vector3.LerpUnclamped(m_LeftClippingLimit.position, m_RightClippingLimit.position, m_CurrentClippingRatio);
            
            TryRevealMarkers();

            isAnimating = true;
        }
        // Sent to the shader every frame, even when idle, so it stays in line with the limits'
        // current positions.
        m_ProgressBar.material.SetFloat(CLIPPING_PROPERTY_POSITION_LEFT, m_LeftClippingLimit.position.x);
        m_ProgressBar.material.SetFloat(CLIPPING_PROPERTY_POSITION_RIGHT, m_CurrentClippingLimit.position.x);

        return isAnimating;
    }

    protected virtual void TryRevealMarkers()
    {
        // An exact comparison works because the ratio is clamped to a target that Clamp01 caps at
        // exactly 1.
        if (m_CurrentClippingRatio == 1.0f && m_CompletionMarker.CurrentState == ProgressionMarker.eState.HIDDEN)
        {
            RevealMarker(m_CompletionMarker);
            this.StartStoppableCoroutine(TransitionRenderers(), true);
        }
    }

    protected virtual bool IsMarkerRevealing()
    {
        if (m_CompletionMarker != null)
        {
            return m_CompletionMarker.CurrentState == ProgressionMarker.eState.REVEALING;
        }
        return false;
    }

    private void SetupProgressionBar()
    {
        m_ProgressBar.material.shader = Shader.Find(CLIPPING_SHADER_NAME);
        UpdateRightClippingTarget();
        // Jumps straight to the starting target, so setup shows the bar without animating a fill.
        m_CurrentClippingRatio = m_ClippingTargetRatio;
        UpdateRightClipping();
    }
    private void OnComplete()
    {
        UpdateAlpha(m_IncompleteGlow, 0.0f);
        UpdateAlpha(m_CompleteGlow, 1.0f);
        if (m_Pulse != null)
        {
            m_Pulse.IsEnabled = true;
        }

        if (m_Overflow != null)
        {
            m_Overflow.Play();
        }
    }

    private IEnumerator TransitionRenderers()
    {

        float ratio = 0.0f;
        // The loop yields before each step and adds frame time divided by one second, so the fade
        // lasts about one second. OnComplete then sets the exact final alphas.
        while (ratio <= 1.0f)
        {
            yield return null;
            UpdateAlpha(m_IncompleteGlow, 1.0f - ratio);
            UpdateAlpha(m_CompleteGlow, ratio);
            ratio += Time.deltaTime / GLOW_TRANSITION_TIME;
        }

        OnComplete();
    }

    private void UpdateAlpha(Renderer renderer, float alpha)
    {
        if (renderer != null)
        {
            // Alpha 0 hides the renderer instead of setting its color.
            if (alpha == 0)
            {
                renderer.enabled = false;
            }
            else
            {
                renderer.enabled = true;

                // At full alpha, any private copy is swapped back for the stored original
                // material, and the color is not touched.
                if (alpha == 1)
                {
                    if (m_RendererInitialMaterials.ContainsKey(renderer) == true)
                    {
                        renderer.sharedMaterial = m_RendererInitialMaterials[renderer];
                        m_RendererInitialMaterials.Remove(renderer);
                    }
                }
                else
                {
                    if (m_RendererInitialMaterials.ContainsKey(renderer) == false)
                    {
                        m_RendererInitialMaterials.Add(renderer, renderer.sharedMaterial);
                        // The copy is made only once per renderer, so later partial alphas edit
                        // the copy and leave the shared asset unchanged.
                        renderer.sharedMaterial = Instantiate(renderer.sharedMaterial);
                    }

                    Color color = renderer.sharedMaterial.color;
                    color.a = alpha;
                    renderer.sharedMaterial.color = color;
                }
            }
        }
    }
    #endregion
}
