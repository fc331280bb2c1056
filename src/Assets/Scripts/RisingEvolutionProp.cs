/*
 * Animates a world map prop rising out of the ground. The rising object is hidden in the first
 * state. On Reveal it drops one mesh height, gets a clipping shader and tweens back up, while an
 * optional second object scales up from zero. When the rise ends, the original material is
 * restored and a scale punch plays; when the punch completes, any Hover is turned on and the
 * Reveal callback runs. iTween calls OnComponentRisen and OnBounceFinished by name, so renaming
 * them breaks the sequence.
 */
using UnityEngine;
using System;
using System.Collections;

public class RisingEvolutionProp : WorldMapEvolutionProp 
{
    private const string SHADER_NAME = "TelraTia/Clip Height Alpha";

    [Header("Components")]
    [SerializeField]
    protected GameObject m_RisingComponent = null;

    [SerializeField]
    protected GameObject m_ScaleComponent = null;

    [Header("Custom Bottom CutOff Value")]
    [SerializeField]
    protected Transform m_CustomCutOffValue = null;

    [Header("iTween Values")]
    [SerializeField]
    private float m_RiseTime = 1f;

    [SerializeField]
    private float m_ScaleTime = 0.5f;

    [SerializeField]
    private float m_ScaleDelay = 0f;

    [SerializeField]
    private Vector3 m_ScalePunchAmount = Vector3.zero;

    protected Vector3 m_InitialScale = Vector3.one;
    private float m_InitialZValue = 0f;

    private Material m_OriginalMaterial;

    protected void Awake()
    {
        if (m_ScaleComponent != null)
        {
            // Captured in Awake, before Reveal sets the scale to zero, because it is the target of
            // the later ScaleTo.
            m_InitialScale = m_ScaleComponent.transform.lossyScale;
            m_InitialZValue = m_ScaleComponent.transform.localPosition.z;
        }

        if (m_RisingComponent == null)
        {
            // Without an assigned rising object, the prop itself rises.
            m_RisingComponent = gameObject;
        }
    }

    public override void ShowFirstState(Action onDone = null)
    {
        m_RisingComponent.SetActive(false);
        if (m_ScaleComponent != null)
        {
            m_ScaleComponent.SetActive(false);
        }
        base.ShowFirstState(onDone);
    }

    public override void Reveal(Action onDone = null)
    {
        m_OnDone = onDone;

        Shader shader = Shader.Find(SHADER_NAME);

        m_RisingComponent.SetActive(true);
        if (m_ScaleComponent != null)
        {
            m_ScaleComponent.transform.localScale = Vector3.zero;
            m_ScaleComponent.SetActive(true);
        }
        Renderer renderer = m_RisingComponent.GetComponent<Renderer>();
        if (renderer != null)
        {
            // Kept so OnComponentRisen can put the shared material back after the temporary
            // instance is destroyed.
            m_OriginalMaterial = renderer.sharedMaterial;
            renderer.material.shader = shader;
            // Top and bottom are world-space heights, set once before the move and not updated
            // while the object rises.
            renderer.material.SetFloat("_PositionTop", renderer.bounds.max.y);
            float height = 0f;
            if (m_CustomCutOffValue != null)
            {
                renderer.material.SetFloat("_PositionBottom", m_CustomCutOffValue.position.y);
                // Example: bounds top 4 with a cut-off at 1 gives height 3, so the object starts 3
                // units lower and rises back up.
                height = renderer.bounds.max.y - m_CustomCutOffValue.position.y;
            }
            else
            {
                renderer.material.SetFloat("_PositionBottom", renderer.bounds.min.y);
                height = renderer.bounds.max.y - renderer.bounds.min.y;
            }
            
            // Start one mesh height below the resting position before rising
            m_RisingComponent.transform.localPosition -= new Vector3(0f, height, 0f);

            Hashtable options = new Hashtable();
            options.Add("islocal", true);
            // The tween ends at local y 0, not at the y the object had before Reveal.
            options.Add("y", 0);
            options.Add("time", m_RiseTime);
            options.Add("easetype", iTween.EaseType.easeInOutQuad);
            options.Add("oncomplete", "OnComponentRisen");
            options.Add("oncompletetarget", gameObject);
            iTween.MoveTo(m_RisingComponent, options);

            if (m_ScaleComponent != null)
            {
                // Local z is set to 1 during the rise and restored to the Awake value in
                // OnComponentRisen.
                m_ScaleComponent.transform.localPosition = new Vector3(m_ScaleComponent.transform.localPosition.x, m_ScaleComponent.transform.localPosition.y, 1f);
                Hashtable optionsScale = new Hashtable();
                optionsScale.Add("scale", m_InitialScale);
                optionsScale.Add("time", m_ScaleTime);
                optionsScale.Add("delay", m_ScaleDelay);
                optionsScale.Add("easetype", iTween.EaseType.linear);
                iTween.ScaleTo(m_ScaleComponent, optionsScale);
            }
        }
        else
        {
            // Without a renderer there is no rise, but the punch and the callback still run.
            OnComponentRisen();
        }
    }

    public override void ShowSecondState(Action onDone = null)
    {
        // Passing true also finds a Hover on an inactive child.
        Hover hover = GetComponentInChildren<Hover>(true);
        if (hover != null)
        {
            hover.IsHovering = true;
        }
        base.ShowSecondState(onDone);
    }

    private void OnComponentRisen()
    {
        Hashtable options = new Hashtable();
        options.Add("amount", m_ScalePunchAmount);
        options.Add("time", 1f);
        options.Add("easetype", iTween.EaseType.linear);
        options.Add("oncomplete", "OnBounceFinished");
        options.Add("oncompletetarget", gameObject);
        iTween.PunchScale(m_RisingComponent, options);

        Renderer renderer = m_RisingComponent.GetComponent<Renderer>();
        if (renderer != null)
        {
            // Destroys the instance created by the shader swap in Reveal before the shared
            // material goes back.
            Destroy(renderer.material);
            renderer.material = null;
            renderer.sharedMaterial = m_OriginalMaterial;
        }

        if (m_ScaleComponent != null)
        {
            m_ScaleComponent.transform.localPosition = new Vector3(m_ScaleComponent.transform.localPosition.x, m_ScaleComponent.transform.localPosition.y, m_InitialZValue);
        }
    }

    private void OnBounceFinished()
    {
        Hover hover = GetComponentInChildren<Hover>(true);
        if (hover != null)
        {
            hover.IsHovering = true;
        }
        if (m_OnDone != null)
        {
            m_OnDone.Invoke();
        }
    }
}
