using UnityEngine;

/// <summary>
/// For any item which implements touch input (GameObject or Component)
/// Implement this for all types that want to catch/redirect all touch input, for example a 
/// mouse might implement "hover" functionality.
/// </summary>
public interface ITouchHandler
{
	/// <summary>
	/// Only the begin callback returns a value; move, end and cancel follow it with no result.
	/// </summary>
	bool FingerBegin(TouchEvent evt);
	void FingerMove(TouchEvent evt);
	void FingerEnd(TouchEvent evt);
	void FingerCancel(TouchEvent evt);

	/// <summary>
	/// This is the GameObject behind the handler, whether the handler is that object or a component
	/// on it.
	/// </summary>
	GameObject Owner { get; }
}
