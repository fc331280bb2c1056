/*
 * Makes a sprite (AlriLix) or a renderer's material fade its alpha back and forth between MinAlpha
 * and MaxAlpha along a sine wave. Initialize must be called before use: it finds the target, a
 * sprite on this object or its children first and a renderer otherwise, and then applies
 * m_PlayOnAwake through IsEnabled. Update advances the pulse each frame while it is enabled,
 * unless PauseManager or IsPaused has paused it. Turning it off writes DisabledAlpha, and the
 * renderer can also be switched off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulseAlpha : MonoBehaviour
{
    #region Accessors
    public virtual bool IsEnabled 
    { 
        get
        {
            return m_IsEnabled;
        }
        set
        {
            // Only a change from false to true restarts the pulse from timer 0. Any other
            // assignment, including true while already enabled, writes DisabledAlpha; if it stays
            // enabled, the next Update resumes the pulse.
            if( value && value != m_IsEnabled )
            {
                m_Timer = 0;
                UpdatePulse();
            }
            else
            {
                UpdateAlpha( m_DisabledAlpha );
            }

            m_IsEnabled = value;
        }
    }

    public bool UseSharedMaterial 
    { 
        get{ return m_UseSharedMaterial; }
        set{ m_UseSharedMaterial = value; }
    }

    public bool IsPaused 
    { 
        get{ return m_IsPaused; }
        set{ m_IsPaused = value; }
    }

    public float DisabledAlpha 
    { 
        get{ return m_DisabledAlpha; }
        set{ m_DisabledAlpha = value; }
    }

    public float MinAlpha 
    { 
        get{ return m_MinAlpha; }
        set{ m_MinAlpha = value; }
    }

    public float MaxAlpha 
    { 
        get{ return m_MaxAlpha; }
        set{ m_MaxAlpha = value; }
    }

    public float Speed 
    { 
        get{ return m_Speed; }
        set{ m_Speed = value; }
    }

    public bool UseTime
    {
        get{ return m_UseTime; }
        set{ m_UseTime = value; }
    }
    #endregion

    #region Unity
    [SerializeField]
    protected float m_MaxAlpha = 1.0f;

    [SerializeField]
    protected float m_Speed = 1.0f;
    #endregion

    #region Serialized fields
    [SerializeField]
    protected bool m_PlayOnAwake;

    [SerializeField]
    protected bool m_UseSharedMaterial;

    [SerializeField]
    protected float m_DisabledAlpha;

    [SerializeField]
    protected float m_MinAlpha;

    [SerializeField]
    protected bool m_UseTime;

    [SerializeField]
    protected bool m_DisableRendererOnDisable;
    #endregion

    #region Non-serialized fields
    protected AlriLix m_Sprite;
    protected Renderer m_Renderer;
    /// <summary>
    /// Keeps the RGB read from the material in Initialize; UpdateAlpha changes only its alpha
    /// before writing it back.
    /// </summary>
    protected Color m_MaterialColor = Color.white;
    protected float m_Timer;
    protected bool m_IsEnabled;
    protected bool m_IsPaused;
    #endregion

    void Update()
    {
        if( PauseManager.Instance.IsPaused )
        {
            return;
        }

        if( m_IsEnabled && !m_IsPaused )
        {
            UpdatePulse();
        }
    }

    public void Initialize()
    {
        // Check for a sprite on this object or its children
        m_Sprite = GetComponentInChildren<AlriLix>();

        // If it doesn't have a sprite, check if it has a renderer so that we know how to style it
        if( m_Sprite == null )
        {
            m_Renderer = GetComponentInChildren<Renderer>();

            if( m_Renderer != null )
            {
                // In Unity, sharedMaterial changes every renderer that uses the asset, while
                // material gives this renderer its own instance.
                m_MaterialColor = ( m_UseSharedMaterial ) ? m_Renderer.sharedMaterial.color : m_Renderer.material.color;
            }
        }

        IsEnabled = m_PlayOnAwake;
    }

    protected virtual void UpdatePulse()
    {
        if( m_UseTime )
        {
            // With UseTime the phase comes from global time, so objects with the same speed pulse
            // in step. Otherwise the phase builds up from the last reset.
            m_Timer = Time.time * m_Speed;
        }
        else
        {
            m_Timer += Time.deltaTime * m_Speed;
        }

        // Subtracting 1.5 starts the wave near its low point: at timer 0, sin(-1.5) is about
        // -0.997 and the ratio is about 0.001, so the alpha starts near MinAlpha. One full cycle
        // takes 2π/Speed seconds, about 6.28 s at speed 1.
        float fadeRatio = ( Mathf.Sin( m_Timer - 1.5f ) + 1.0f ) / 2.0f;

        UpdateAlpha( Mathf.Lerp( m_MinAlpha, m_MaxAlpha, fadeRatio ) );
    }

    private void UpdateAlpha( float alpha )
    {
        if( m_Sprite != null )
        {
            m_Sprite.Alpha = alpha;
        }
        else if( m_Renderer != null )
        {
            m_MaterialColor.a = alpha;

            if( m_UseSharedMaterial )
            {
                m_Renderer.sharedMaterial.color = m_MaterialColor;
            }
            else
            {
                m_Renderer.material.color = m_MaterialColor;
            }

            // An exact float comparison: the renderer is hidden only when the written alpha equals
            // DisabledAlpha exactly, as it does on the disable path.
            if( alpha == m_DisabledAlpha && m_DisableRendererOnDisable )
            {
                m_Renderer.enabled = false;
            }
            else
            {
                m_Renderer.enabled = true;
            }
        }
    }
}
