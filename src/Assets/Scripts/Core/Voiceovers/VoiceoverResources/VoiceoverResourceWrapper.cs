using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Voiceover resource wrapper for use in the CreativityLab, any base changes made to Voiceover will also alter the VO prefab, regardless of the wrapper.
/// </summary>
public class VoiceoverResourceWrapper : Voiceover
{
	/// <summary>
	/// Use to create a clone of a prefab VO that will not take any changes Voiceover does from the prefab, but will still be hooked into the prefab
	/// </summary>
	/// <param name="original">The prefab original of the sound file</param>
	/// <param name="delayDuration">Will override the prefab's VoiceoverResource's delay duration, defaults to not overriding prefab.</param>
	/// <param name="postDelay">Will override the prefab's VoiceoverResource's postDelay, defaults to not overriding prefab.</param>
	/// <param name="disableDuration">Will override the prefab's VoiceoverResource's disable duration, defaults to not overriding prefab.</param>
	/// <param name="isForced">Will override the prefab's VoiceoverResource's forced flag, defaults to not overriding prefab.</param>
	/// <param name="isQueueable">Will override the prefab's VoiceoverResource's queueable flag, defaults to not overriding prefab.</param>
	/// <param name="priority">Will override the prefab's VoiceoverResource's priority, defaults to not overriding prefab.</param>
	public void Clone(VoiceoverResource original, float? delayDuration = null, float? postDelay = null, float? disableDuration = null, bool? isForced = null, bool? isQueueable = null, VoiceoverResource.ePriority? priority = null)
	{
		// The clone takes the prefab's name. Every field below is then set on this wrapper, and
		// the original is only read.
		name = original.name;

		// Override with a passed in value, disgusting but much easier for events to hand off and use
		// than the alternative of an addtional subclass managing it's own state
		if (delayDuration.HasValue &&
			delayDuration != null)
		{
			// A non-null argument wins. Null falls back to the prefab's current value, so
			// Clone(original) alone copies every setting.
			m_DelayDuration = delayDuration.Value;
		}
		else
		{
			m_DelayDuration = original.DelayDuration;
		}

		if (postDelay.HasValue &&
			postDelay != null)
		{
			m_PostPlaybackDelayDuration = postDelay.Value;
		}
		else
		{
			m_PostPlaybackDelayDuration = original.PostPlaybackDelayDuration;
		}

		if (disableDuration.HasValue &&
			disableDuration != null)
		{
			m_DisableDuration = disableDuration.Value;
		}
		else
		{
			m_DisableDuration = original.DisableDuration;
		}

		// Nullable bools keep "not given" apart from false. Passing false really does override a
		// prefab that has the flag set.
		if (isForced.HasValue &&
			isForced != null)
		{
			m_IsForced = isForced.Value;
		}
		else
		{
			m_IsForced = original.IsForced;
		}

		if (isQueueable.HasValue &&
			isQueueable != null)
		{
			m_IsQueueable = isQueueable.Value;
		}
		else
		{
			m_IsQueueable = original.IsQueueable;
		}

		// The same rule holds for priority: null keeps the prefab's priority and any enum value
		// replaces it.
		if (priority.HasValue &&
			priority != null)
		{
			m_Priority = priority.Value;
		}
		else
		{
			m_Priority = original.Priority;
		}
	}
}
