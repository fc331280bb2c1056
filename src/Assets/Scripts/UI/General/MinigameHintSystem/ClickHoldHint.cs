/*
 * Hand hint for a press-and-hold gesture: plays a touch-start animation, then loops the touching
 * animation. The hold ends after m_HoldTime seconds when m_UseTimer is set, or when Release is
 * called while playing. Either way a touch-end animation plays before EndHint.
 */
using UnityEngine;

public class ClickHoldHint : HandHint 
{
    [Header("Define Hold Time")] 
    [SerializeField] bool m_UseTimer = true;
	[SerializeField] private float m_HoldTime = 2.0f;

    #region Public methods
    public void Release()
    {
        // Ignored when no hint is running.
        if (m_IsPlaying)
        {
            OnHintDone();
        }
    }
    #endregion

    #region Protected methods
    protected override void Hint()
	{
		PlayAnimation(ANIM_NAME_TOUCH_START, OnHintStarted, null, ANIM_NAME_TOUCHING);
	}
	
	protected override void OnHintStarted()
	{
		base.OnHintStarted();

		if (m_UseTimer)
		{
			StartTimer(m_HoldTime, OnHintDone);
		}
	}

    protected override void OnHintDone()
    {
        base.OnHintDone();

        PlayAnimation(ANIM_NAME_TOUCH_END, EndHint, null, ANIM_NAME_IDLE);
    }
    #endregion
}
