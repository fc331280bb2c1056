using UnityEngine;

/// <summary>
/// Handling for hints that have single tap. 
/// </summary>
public class TapHint : HandHint
{
    [SerializeField]
    [HeaderAttribute("Tap Hint")]
    private int m_NumberOfTaps = 1;

    private int m_TapCount = 0;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Tap hints start at the centered offset rather than the prefab's own position.
        m_StartPosition = m_CenteredOffset;
    }

    /// <summary>
    /// Start the hint visual animation.
    /// </summary>
    public override void StartHint()
    {
        m_TapCount = 0;
        base.StartHint();
    }
    
    /// <summary>
    /// The actual hinting that happens after hand hint setup.
    /// </summary>
    protected override void Hint()
    {
        PlayAnimation(ANIM_NAME_CLICK, OnHintDone, null, ANIM_NAME_IDLE);
        
        // Only the first tap calls OnHintStarted, so OnStart and the trail start once per
        // StartHint.
        if (m_TapCount == 0)
        {
            OnHintStarted();
        }
    }

    /// <summary>
    /// Callback for when the hint animation is done.
    /// </summary>
    protected override void OnHintDone()
    {
        // m_NumberOfTaps of 0 or 1 both give exactly one tap.
        m_TapCount++;

        if(m_TapCount < m_NumberOfTaps)
        {
            Hint();
        }
        else
        {
            base.OnHintDone();
            EndHint();
        }
    }
}
