/*
 * Animates a falling stream of dispensed food with a wave shader. Initialize colours the renderer
 * from the item's ramp and sets the clip bounds. PlayStartAnimation drops the renderer from the
 * top anchor to its starting position, and its iTween completion callback turns on the wave. From
 * then on, Update feeds the shader a time value unless the game is paused. PlayEndAnimation moves
 * the stream down to the bottom anchor.
 */
using System.Collections;
using UnityEngine;

public class WaveDispensingAnimation : MonoBehaviour
{
    private const string RAMP_TEXTURE_PROPERTY_NAME = "_RampTex";
    private const string POSITION_TOP_PROPERTY_NAME = "_PositionTop";
    private const string POSITION_BOTTOM_PROPERTY_NAME = "_PositionBottom";
    private const string WAVE_SPEED_PROPERTY_NAME = "_Speed";
    private const string TIME_PROPERTY_NAME = "_TimeX";

    [SerializeField]
    private Renderer m_Renderer;

    [SerializeField]
    private Transform m_TopAnchor;

    [SerializeField]
    private Transform m_BottomAnchor;

    [SerializeField]
    private Transform m_TopClipAnchor;

    [SerializeField]
    private Transform m_BottomClipAnchor;

    [SerializeField]
    private float m_FallSpeed;

    private Vector3 m_StartPosition = Vector3.zero;
    private bool m_IsWaveAnimating;
    private float m_TimeOffset;

    // Unity methods.
    private void Awake()
    {
        // The renderer's world position at Awake is the resting point that each start animation
        // falls back to.
        m_StartPosition = m_Renderer.transform.position;
    }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        UpdateWave();
    }

    // Public API.
    public void Initialize(FoodItem foodItem)
    {
        if (m_Renderer.material != null)
        {
            // Ramp texture and vertex colours are set only when the item has a ramp; the clip
            // bounds are set whenever the shader exposes them.
            if (foodItem.ColourRamp != null)
            {
                m_Renderer.material.SetTexture(RAMP_TEXTURE_PROPERTY_NAME, foodItem.ColourRamp);

                Mesh mesh = m_Renderer.GetComponent<MeshFilter>().mesh;
                Color targetColor = GenericFunctions.GetMultiColorRampColor(foodItem.ColourRampIndex, foodItem.ColourRampAmount);

                if (mesh != null)
                {
                    Color[] colors = new Color[mesh.vertexCount];

                    for (int i = 0; i < mesh.vertexCount; i++)
                    {
                        colors[i] = targetColor;
                    }

                    mesh.colors = colors;
                }
            }

            if (m_Renderer.material.HasProperty(POSITION_TOP_PROPERTY_NAME))
            {
                m_Renderer.material.SetFloat(POSITION_TOP_PROPERTY_NAME, m_TopClipAnchor.position.y);
            }

            if (m_Renderer.material.HasProperty(POSITION_BOTTOM_PROPERTY_NAME))
            {
                m_Renderer.material.SetFloat(POSITION_BOTTOM_PROPERTY_NAME, m_BottomClipAnchor.position.y);
            }
        }
    }

    public void PlayStartAnimation()
    {
        // Stops any running move and the wave so a restart always begins from the top anchor.
        iTween.Stop(m_Renderer.gameObject);

        m_IsWaveAnimating = false;

        if (m_Renderer.material != null && m_Renderer.material.HasProperty(TIME_PROPERTY_NAME))
        {
            // The shader time and m_TimeOffset both start at the moment the fall begins.
            float time = Time.time;
            m_Renderer.material.SetFloat(TIME_PROPERTY_NAME, time);
            m_TimeOffset = time;
        }

        m_Renderer.transform.position = m_TopAnchor.position;

        var hash = new Hashtable();
        hash.Add("position", m_StartPosition);
        hash.Add("speed", m_FallSpeed);
        hash.Add("easetype", iTween.EaseType.linear);
        System.Action completeAction = OnStartAnimationComplete;
        // iTween calls the completion by method name on this object, so the delegate is used only
        // to get that name.
        hash.Add("oncomplete", completeAction.Method.Name);
        hash.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_Renderer.gameObject, hash);
    }

    public void PlayEndAnimation()
    {
        var hash = new Hashtable();
        hash.Add("position", m_BottomAnchor.position);
        hash.Add("speed", m_FallSpeed);
        hash.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(m_Renderer.gameObject, hash);
    }

    // Private methods.
    private void UpdateWave()
    {
        // Until the fall completes, the shader keeps the time set at the start.
        if (!m_IsWaveAnimating)
        {
            return;
        }

        if (m_Renderer.material != null && m_Renderer.material.HasProperty(TIME_PROPERTY_NAME))
        {
            m_Renderer.material.SetFloat(TIME_PROPERTY_NAME, Time.time - m_TimeOffset);
        }
    }

    private void OnStartAnimationComplete()
    {
        // Transition to the Wave animation end.
        m_TimeOffset = Time.time - m_TimeOffset;
        m_IsWaveAnimating = true;
    }
}
