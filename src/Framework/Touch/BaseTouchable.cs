using UnityEngine;

/// <summary>
/// Touch state of a BaseTouchable: isActive while a finger holds it.
/// </summary>
public enum BaseTouchableState
{
	isActive,
	isDeactive
}

/// <summary>
/// Base of the touchable subjects (UIButton): a Subject that observers follow, with its touch state.
/// </summary>
public abstract class BaseTouchable : Subject
{
	protected BaseTouchableState m_State = BaseTouchableState.isDeactive;

	/// <summary>
	/// Whether this touchable can take touches: its component is enabled and its GameObject active in the hierarchy.
	/// </summary>
	public bool IsActive()
	{
		return this != null && enabled && gameObject.activeInHierarchy;
	}
}
