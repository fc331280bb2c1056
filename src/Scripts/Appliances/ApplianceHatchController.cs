/*
 * Switches an appliance hatch between its open and closed looks. One pair of renderer lists is
 * toggled on or off, and another pair is cross-faded through material alpha. Open and Close flip
 * m_IsOpening, stop any running fade and start TransitionRenderers. That coroutine moves a shared
 * fade ratio toward 1 or 0, then snaps the renderer states and calls OnRendererTransitionDone for
 * subclasses. Initialize sets the closed look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class ApplianceHatchController : MonoBehaviour
{
    #region Properties
    [SerializeField]
    [Header( "Toggled Renderers" )]
	private List<Renderer> m_OnOpenRenderers = new List<Renderer>();

    [SerializeField]
    private List<Renderer> m_OnClosedRenderers = new List<Renderer>();

    [Header( "Transition Renderers" )]
    [SerializeField]
    private List<Renderer> m_OpeningFadeRenderers = new List<Renderer>();

    [SerializeField]
    private List<Renderer> m_ClosingFadeRenderers = new List<Renderer>();

    [Header( "Transition Values" )]
    [SerializeField]
	private float m_FadeSpeed = 1.0f;
    #endregion

    #region Fields
    private StoppableCoroutine m_FadingCoroutine;

	/// <summary>
	/// A value of -1 marks a finished fade. A fade that is stopped partway keeps its value, so the
	/// reverse fade continues from there. Example: an opening stopped at 0.4 closes from 0.4, which
	/// takes 0.4/FadeSpeed seconds.
	/// </summary>
	private float m_CurrentFadeRatio;

	private bool m_IsOpening;
    #endregion

    public virtual void Initialize()
    {
        SetRendererStates( false );
    }

    public virtual void Open()
    {
        if( !m_IsOpening )
        {
            m_IsOpening = true;

            if( m_FadingCoroutine != null )
            {
                m_FadingCoroutine.Stop();
            }

            // When the object is inactive, no fade starts: m_IsOpening becomes true but the
            // renderers stay as they were.
            if( gameObject.activeInHierarchy )
            {
                m_FadingCoroutine = this.StartStoppableCoroutine( TransitionRenderers() );
            }
        }
    }

    public virtual void Close()
    {
        if( m_IsOpening )
        {
            m_IsOpening = false;

            if( m_FadingCoroutine != null )
            {
                m_FadingCoroutine.Stop();
            }

            m_FadingCoroutine = this.StartStoppableCoroutine( TransitionRenderers() );
        }
    }

    protected IEnumerator TransitionRenderers()
    {
        // On closing, the open-only renderers are switched off at once; on opening, they are
        // switched on only after the fade ends.
        if( !m_IsOpening )
        {
            SetRendererStates( false );
        }

        // If it hasn't been set, set the fade ratio to be the opposite of the intent
        if( m_CurrentFadeRatio < 0f )
        {
            m_CurrentFadeRatio = ( m_IsOpening ) ? 0.0f : 1.0f;
        }

        // The fade speed is in ratio per second, so a value of 2 gives a full fade in 0.5 s.
        // Reading .material in the loops below gives each renderer its own material instance.
        float speed = m_FadeSpeed * ( ( m_IsOpening ) ? 1.0f : -1.0f );

        Color rendererColor = Color.white;
        while( m_CurrentFadeRatio >= 0.0f )
        {
            m_CurrentFadeRatio += Time.deltaTime * speed;
            float clampedRatio = Mathf.Clamp01( m_CurrentFadeRatio );

            // The two lists get opposite alphas, so the closed parts fade out while the open parts
            // fade in, and the reverse when closing.
            rendererColor.a = 1.0f - clampedRatio;
            for( int i = 0; i < m_ClosingFadeRenderers.Count; i++ )
            {
                m_ClosingFadeRenderers[i].material.color = rendererColor;
            }

            rendererColor.a = clampedRatio;
            for( int i = 0; i < m_OpeningFadeRenderers.Count; i++ )
            {
                m_OpeningFadeRenderers[i].material.color = rendererColor;
            }

            // Reaching either end sets -1 so the loop exits after this frame's yield and the next
            // transition starts from the opposite end.
            if( m_CurrentFadeRatio >= 1.0f || m_CurrentFadeRatio <= 0.0f )
            {
                // Set it invalid to exit the loop
                m_CurrentFadeRatio = -1f;
            }

            yield return null;
        }

        m_FadingCoroutine = null;

        if( m_IsOpening )
        {
            SetRendererStates( true );
        }

        OnRendererTransitionDone( m_IsOpening );
    }

    /// <summary>
    /// Hook for subclasses, called after the final renderer states are set; isOpen is the direction
    /// that just finished.
    /// </summary>
    protected virtual void OnRendererTransitionDone( bool isOpen ) {}

    private void SetRendererStates( bool isOpen )
    {
        foreach( Renderer rendererToUpdate in m_OnOpenRenderers )
        {
            rendererToUpdate.enabled = isOpen;
        }

        foreach( Renderer rendererToUpdate in m_OnClosedRenderers )
        {
            rendererToUpdate.enabled = !isOpen;
        }

        Color invertRendererColor = Color.white;

        invertRendererColor.a = ( isOpen ) ? 1f : 0f;
        foreach( Renderer rendererToUpdate in m_OpeningFadeRenderers )
        {
            rendererToUpdate.material.color = invertRendererColor;
        }

        invertRendererColor.a = ( isOpen ) ? 0f : 1f;
        foreach( Renderer rendererToUpdate in m_ClosingFadeRenderers )
        {
            rendererToUpdate.material.color = invertRendererColor;
        }
    }
}
