using System;
using UnityEngine;

/// <summary>
/// World map evolution prop.
/// Base class for levels on the world map that need props that evolve as the player
/// plays through levels.
/// </summary>
public class WorldMapEvolutionProp : MonoBehaviour
{
	protected bool m_Revealed;
	protected Action m_OnDone;

	/// <summary>
	/// Use to hide the prop at the start if it's the minimum level.
	/// </summary>
	public virtual void ShowFirstState(Action onDone = null)
	{
		// The base version has nothing to animate, so onDone runs before this method returns.
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Shows the prop.
	/// </summary>
	/// <param name="onDone">Callback action after the prop has been revealed.</param>
	public virtual void Reveal(Action onDone = null)
	{
		m_Revealed = true;

		if (onDone != null)
		{
			onDone();
		}
	}

	public virtual void ShowSecondState(Action onDone = null)
	{
		// Reaching the second state also counts as revealed.
		m_Revealed = true;

		if (onDone != null)
		{
			onDone();
		}
	}
}
