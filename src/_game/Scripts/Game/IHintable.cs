/// <summary>
/// Interface for hintable activity
/// </summary>
public interface IHintable
{
	// Priority is used to arbitrate which hintable has preference when more than one wants to execute a
	// hint.  Higher priority (larger value) hintables will take preference over lower priority ones.
	HintManager.eHintPriority HintPriority {
		get;
	}

	/// <summary>
	/// Each drop-zone hint is tied to one item, and the stop call takes the same item.
	/// </summary>
	void PlayDropZoneHint(TouchableItem item);
	void StopDropZoneHint(TouchableItem item);

	/// <summary>
	/// Reminder hints are started and stopped separately from drop-zone hints.
	/// </summary>
	bool PlayReminderHint();
	void StopReminderHint();
}
