/*
 * Shows or hides a next button by switching its GameObject on or off, and plays a pulse hint with
 * an optional particle effect when the button becomes visible.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Button for the next button in the Creativity Lab minigame UI.
/// </summary>
public class CreativityLabNextButton : UIButton
{
    #region Exposed vars

    [SerializeField]
    private PulseHint m_Pulse;
    
    #endregion

    #region Public interface

    /// <summary>
    /// Is the button visible.
    /// </summary>
    public bool IsVisible { get { return gameObject.activeSelf; } }

    public void Show(ParticleSystem particleSystem)
    {
        // The hint plays only when the button goes from hidden to visible, not when it is shown
        // again while already visible.
        bool wasVisible = gameObject.activeSelf;
        gameObject.SetActive(true);
        if (!wasVisible)
        {
            PlayHint(particleSystem);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    public void PlayHint(ParticleSystem particleSystem)
    {
        if (particleSystem != null)
        {
            // Moves the particle system under the button, one unit in front on z, before playing
            // it.
            particleSystem.transform.parent = transform;
            particleSystem.transform.localPosition = new Vector3(0f, 0f, -1f);
            particleSystem.Play();
        }
        
        m_Pulse.PlayHint(false, null);
    }
    #endregion

}
