/*
 * Blurs a camera's rendered image and animates the blur in or out over time. Blur and UnBlur set
 * the state and start the timer. Update then advances the timer each frame: it grows the blur
 * spread while blurring and the shader's _Ratio while unblurring. OnRenderImage runs one
 * downsample pass and then m_Iterations four-tap passes whose offsets widen with the current
 * spread. If the device or shader lacks support, Awake disables the component, and both public
 * methods just fire their callback at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlurEffect : MonoBehaviour
{
    #region Delegates

    public delegate void BlurComplete();

    public BlurComplete m_BlurComplete;

    public delegate void UnBlurComplete();

    public UnBlurComplete m_UnBlurComplete;

    #endregion

    #region Public Methods

    /// <summary>
    /// Also fires the callback at once when an unblur is already running, without restarting it. A
    /// positive time animates _Ratio from 0 to 1; zero or negative time jumps straight to 1 and
    /// completes synchronously.
    /// </summary>
    public void UnBlur(float time)
    {
        //If we can't run, or have already finished UnBlurring...
        if (!CanRunOnDevice() || m_CurrentState == eState.UNBLURRED || m_CurrentState == eState.UNBLURRING)
        {
            if (m_UnBlurComplete != null)
            {
                m_UnBlurComplete();
            }

            return;
        }

        if (time > 0)
        {
            m_Timer.StartTime = time;
            m_Timer.Start();
            m_Ratio = 0.0f;
            m_CurrentState = eState.UNBLURRING;
            this.enabled = true;
        }
        else
        {
            m_Ratio = 1.0f;
            OnUnBlurDone();
        }
    }

    /// <summary>
    /// Also fires the callback at once when a blur is already running. A positive time grows the
    /// spread from 0; zero or negative time applies the full spread and completes synchronously.
    /// </summary>
    public void Blur(float time)
    {
        //If we can't run, or have already finished Blurring...
        if (!CanRunOnDevice() || m_CurrentState == eState.BLURRED || m_CurrentState == eState.BLURRING)
        {
            if (m_BlurComplete != null)
            {
                m_BlurComplete();
            }

            return;
        }

        if (time > 0)
        {
            m_Timer.StartTime = time;
            m_Timer.Start();
            m_Ratio = 0;
            m_CurrentBlurSpread = 0;
            m_CurrentState = eState.BLURRING;
            this.enabled = true;
        }
        else
        {
            m_Ratio = 0.0f;
            m_CurrentBlurSpread = m_BlurSpread;
            // OnBlurDone does not enable the component, so this keeps OnRenderImage running to
            // draw the finished blur.
            this.enabled = true;
            OnBlurDone();
        }
    }

    #endregion

    #region Public Members

    public Material Material
    {
        get { return m_Material; }
    }

    #endregion

    #region Enums

    public enum eState : int
    {
        BLURRED = 0,

        UNBLURRED,

        BLURRING,

        UNBLURRING
    }

    #endregion

    #region Serialized Members

    [SerializeField]
    private int m_Iterations = 3;

    /// <summary>
    /// Target spread per pass. Pass i samples at 0.5 + i * spread texels, so 0.6 gives offsets 0.5,
    /// 1.1 and 1.7 for three passes.
    /// </summary>
    [SerializeField]
    private float m_BlurSpread = 0.6f;

    [SerializeField]
    private bool m_DownSample = false;

    [SerializeField]
    private bool m_UseFixedAspect = false;

    #endregion

    #region Private Members

    private Material m_Material = null;

    /// <summary>
    /// Sent to the material as _Ratio each frame; it reaches 1 at the end of an unblur.
    /// </summary>
    private float m_Ratio;

    private float m_CurrentBlurSpread;

    private Timer m_Timer = new Timer(0.0f);

    private eState m_CurrentState = eState.UNBLURRED;

    #endregion

    #region MonoBehaviour Overrides

    protected void Awake()
    {
        m_Material = new Material(Shader.Find("TelraTia/Blur Effect"));

        if (!CanRunOnDevice())
        {
            this.enabled = false;
            return;
        }

        // The spread starts at full, so a component enabled without calling Blur renders fully
        // blurred.
        m_CurrentBlurSpread = m_BlurSpread;
    }

    protected void Start()
    {
        if (m_UseFixedAspect)
        {
            Camera camera = GetComponent<Camera>();
            // Needs a Camera on the same GameObject.
            camera.aspect = 1.777777f;
        }
    }

    protected void Update()
    {
        m_Timer.Update();

        if (m_CurrentState == eState.UNBLURRING)
        {
            // Fraction of the timer used; for example, 0.5 s of a 2 s unblur gives 0.25.
            m_Ratio = m_Timer.TimeSpent / m_Timer.StartTime;
            if (m_Ratio == 1.0f)
            {
                OnUnBlurDone();
            }
        }
        else if (m_CurrentState == eState.BLURRING)
        {
            // Grows linearly toward the target; halfway through with a spread of 0.6 this gives
            // 0.3.
            m_CurrentBlurSpread = (m_Timer.TimeSpent / m_Timer.StartTime) * m_BlurSpread;
            if (m_CurrentBlurSpread == m_BlurSpread)
            {
                OnBlurDone();
            }
        }

        // Pushed on every enabled frame, including once blurred, so the shader always sees the
        // latest ratio.
        m_Material.SetFloat("_Ratio", m_Ratio);
    }

    #endregion

    #region Protected Methods

    private void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
    {
        float offset = 0.5f + iteration * m_CurrentBlurSpread;

        Graphics.BlitMultiTap(source, dest, m_Material,
            new Vector2(-offset, -offset),
            new Vector2(-offset, +offset),
            new Vector2(+offset, +offset),
            new Vector2(+offset, -offset)
        );
    }

    private void DownSample4x(RenderTexture source, RenderTexture dest)
    {
        float offset = 1.0f;

        Graphics.BlitMultiTap(source, dest, m_Material,
            new Vector2(-offset, -offset),
            new Vector2(-offset, +offset),
            new Vector2(+offset, +offset),
            new Vector2(+offset, -offset)
        );
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (m_Material != null)
        {
            int rtW = source.width;
            int rtH = source.height;

            int downSampleValue = m_DownSample ? 4 : 1;

            // With downsampling, a 1920x1080 source gives 480x270 buffers. Each loop step
            // allocates the next buffer before releasing the previous one, so only one buffer is
            // held once the loop ends, and it is released after the final blit.
            RenderTexture buffer = RenderTexture.GetTemporary(rtW / downSampleValue, rtH / downSampleValue, 0);

            DownSample4x(source, buffer);

            for (int i = 0; i < m_Iterations; i++)
            {
                RenderTexture buffer2 = RenderTexture.GetTemporary(rtW / downSampleValue, rtH / downSampleValue, 0);
                FourTapCone(buffer, buffer2, i);
                RenderTexture.ReleaseTemporary(buffer);
                buffer = buffer2;
            }
            Graphics.Blit(buffer, destination);

            RenderTexture.ReleaseTemporary(buffer);
        }
    }

    #endregion

    #region Private Methods

    private void OnUnBlurDone()
    {
        m_CurrentState = eState.UNBLURRED;
        // Disabling stops OnRenderImage, so the camera image is shown without any blur.
        this.enabled = false;
        if (m_UnBlurComplete != null)
        {
            m_UnBlurComplete();
        }
    }

    private void OnBlurDone()
    {
        m_CurrentState = eState.BLURRED;

        if (m_BlurComplete != null)
        {
            m_BlurComplete();
        }
    }

    private bool CanRunOnDevice()
    {
        // Needs the material from Awake, image-effect support and a supported shader.
        return m_Material != null && SystemInfo.supportsImageEffects && m_Material.shader.isSupported;
    }

    #endregion
}
