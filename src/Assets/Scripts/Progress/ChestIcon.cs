using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One chest slot. Each Set*Visual call turns on exactly one of its three visuals, and a tap
/// reports whether the chest is still unopened.
/// </summary>
public class ChestIcon : MonoBehaviour
{
	#region Variables

	[Header("Visuals")]
	[SerializeField]
	protected GameObject m_NoChestVisual;

	[SerializeField]
	protected GameObject m_ClosedChestVisual;

	[SerializeField]
	protected GameObject m_OpenChestVisual;
	[SerializeField]
	protected ChestFlag m_Flag;
	[SerializeField]
	protected ParticleSystem m_AvailableSparkles;
	[SerializeField]
	protected GodRays m_AvailableRays;
	[SerializeField]
	protected UIButton m_Button;

	private eCharacterId m_Character;

	[SerializeField]
	protected List<Renderer> m_RampVisuals = new List<Renderer>();
	#endregion

	#region Unity functions

	/// <summary>
	/// Unsubscribe so the button no longer calls into a destroyed icon.
	/// </summary>
	private void OnDestroy()
	{
		if (m_Button != null)
		{
			m_Button.ButtonFiredResponse -= OnChestTap;
		}
	}
	#endregion

	#region Public functions

	/// <summary>
	/// A null rampMaterial leaves the renderers' existing materials in place.
	/// </summary>
	public void Initialize(Material rampMaterial, eCharacterId character)
	{
		m_Character = character;
	
		if (rampMaterial != null)
		{
			foreach (Renderer rampRenderer in m_RampVisuals)
			{
				// sharedMaterial makes every ramp renderer use the one passed instance rather than
				// a per-renderer copy.
				rampRenderer.sharedMaterial = rampMaterial;
			}
		}

		if (m_Button != null)
		{
			m_Button.ButtonFiredResponse += OnChestTap;
		}
	}

	/// <summary>
	/// Show the 'empty chest' visual. No chest is able to be earned at this time.
	/// </summary>
	public void SetNoChestVisual()
	{
		m_NoChestVisual.SetActive(true);
		m_ClosedChestVisual.SetActive(false);
		m_OpenChestVisual.SetActive(false);
	}

	/// <summary>
	/// Show a closed chest with the star flag that displays how many stars are needed to open the chest.
	/// </summary>
	/// <param name="chestCost">Amount of stars needed to open the chest.</param>
	/// <param name="canBeOpened">Flag to indicate if the chest can be opened.</param>
	public void SetClosedChestVisual(int chestCost, bool canBeOpened)
	{
		m_NoChestVisual.SetActive(false);
		m_ClosedChestVisual.SetActive(true);
		m_OpenChestVisual.SetActive(false);

		m_Flag.SetCount(chestCost);
		m_Flag.Show(true);

		// Rays show only when canBeOpened and are hidden otherwise. Sparkles are only started
		// here.
		ShowGodRays(canBeOpened);

		if (canBeOpened && m_AvailableSparkles != null)
		{
			m_AvailableSparkles.Play();
		}
	}

	/// <summary>
	/// Show an open chest visual.
	/// </summary>
	public void SetOpenChestVisual()
	{
		m_NoChestVisual.SetActive(false);
		m_ClosedChestVisual.SetActive(false);
		m_OpenChestVisual.SetActive(true);
	}
	#endregion

	#region Private functions

	/// <summary>
	/// Show or hide the god rays from this chest icon.
	/// </summary>
	/// <param name="show">Whether to show or hide the god rays.</param>
	private void ShowGodRays(bool show)
	{
		if (m_AvailableRays != null)
		{
			m_AvailableRays.gameObject.SetActive(show);
		}
	}
	private void OnChestTap()
	{
		// The last argument is true unless the open visual is active. activeInHierarchy is also
		// false while a parent object is inactive.
		GameEvents.Fire(GameEvent.OnStarMenuChestTapped, this, m_Character, !m_OpenChestVisual.activeInHierarchy);
	}
	#endregion
}
