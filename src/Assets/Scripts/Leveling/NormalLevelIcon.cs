/*
 * Drives a regular level node: it reveals earned stars one by one with staggered delays and
 * numbered sounds, and swaps the node's shared material between locked, available and gold.
 * UpdateProgression passes the earlier star count to Reveal, which sets m_StarsMaxed.
 * UpdateVisuals reads that flag to pick the material, then either animates a button punch and star
 * slots scaling in for a fresh TO_DO node, or calls OnRevealed at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NormalLevelIcon : LevelIcon
{
	private const float REVEAL_STAGGER_DELAY = 0.4f;
	private const float STAGGER_DELAY = 0.15f;
	private const float BUTTON_PUNCH_AMOUNT = 0.5f;
	private const float BUTTON_REVEAL_TIME = 1.0f;
	private const float STAR_SLOT_REVEAL_TIME = 0.75f;
	private const string RAMP_TEXTURE_PROPERTY = "_RampTex";
	private const string LEVEL_RAMP_PATH = "Textures/SubMap/LevelRamps/{0}";
	private const string MAX_STAR_COLOR_RAMP_PATH = "LevelNode_Gold_Ramp";
	private const string AVAILABLE_COLOR_RAMP_PATH = "LevelNode_Green_Ramp";
	private const string LOCKED_COLOR_RAMP_PATH = "LevelNode_CoolGrey_Ramp";
	private const string STAR_SFX_NAME = "SSCICI_RM_StarOn_{0}";
	
	[HeaderAttribute("Hint")]	
	[SerializeField]
	protected Pulse m_PulseHint = null;
	
	/// <summary>
	/// Set when Reveal covers every star slot and cleared when Reveal gets zero or less;
	/// UpdateVisuals uses it to choose gold over green.
	/// </summary>
	protected bool m_StarsMaxed = false;
	
	[HeaderAttribute("Stars")]	
	[SerializeField]
	protected List<LevelButtonStar> m_Stars = new List<LevelButtonStar>();
	
	protected override void OnDestroy()
	{
		base.OnDestroy();	
	}
	
	public void UpdateProgression(eCharacterId character, int levelIndex, bool immediate = false, Action onDone = null)
	{
		int starsReveal = AchievementManager.Instance.GetPreviousNumberOfStars(character, levelIndex);
		
		Reveal(starsReveal, immediate, onDone);
	}
	
	public void Reveal(int numToReveal, bool immediate = false, Action onDone = null)
	{
		if(numToReveal > 0)
		{
			// Clamps to the slot count; for example, 5 stars on 3 slots reveal slots 0 to 2 at
			// delays 0, 0.4 and 0.8 with sound numbers 1 to 3.
			int slotToStopAt = Mathf.Min(numToReveal, m_Stars.Count);
			for(int slot = 0; slot < slotToStopAt; slot++)
			{
				// Only the last revealed star is handed onDone, so the callback is passed on once
				// per reveal.
				if(slot < slotToStopAt - 1)
				{
					m_Stars[slot].Reveal(immediate, slot * REVEAL_STAGGER_DELAY, string.Format(STAR_SFX_NAME, slot+1));
				}
				else
				{
					m_Stars[slot].Reveal(immediate, slot * REVEAL_STAGGER_DELAY, string.Format(STAR_SFX_NAME, slot+1), onDone);
				}
			}
			
			if(numToReveal >= m_Stars.Count)
			{
				m_StarsMaxed = true;
				SetNodeSharedMaterial(m_MaxStarSharedMaterial);
			}
		}
		else
		{
			// Zero or negative counts reset every star and call onDone straight away, since no
			// star is given the callback.
			for(int i = 0; i < m_Stars.Count; i++)
			{
				m_StarsMaxed = false;
				m_Stars[i].Reset();
			}
			
			if(onDone != null)
				onDone();
		}
	}
	
	public override void PlayHint()
	{
		if(m_PulseHint != null)
			m_PulseHint.IsEnabled = true;
	}
	
	public override void StopHint()
	{
		if(m_PulseHint != null)
			m_PulseHint.IsEnabled = false;
	}
	
	protected override void UpdateVisuals(bool immediate = false)
	{
		bool isEnabled = m_LevelState != eLevelState.LOCKED;
			
		if(isEnabled)
		{
			if(!m_StarsMaxed)
				SetNodeSharedMaterial(m_AvailableSharedMaterial);
			else
				SetNodeSharedMaterial(m_MaxStarSharedMaterial);	
		}
		else
		{
			SetNodeSharedMaterial(m_LockedSharedMaterial);
		}
		
		m_Button.SetEnabled(isEnabled);
		
		if(m_IconSpriteNames.ContainsKey(m_LevelState) && m_IconSprite != null)
			m_IconSprite.SwitchSprite(m_IconSpriteNames[m_LevelState]);
		
		//if the state has changed since the last set, make it revealable
		bool updateVisuals = m_LevelState != m_LastLevelState;
		
		// The staged reveal plays only for a non-immediate change into TO_DO; otherwise the stars
		// snap to full scale.
		bool toReveal = !immediate && updateVisuals && m_LevelState == eLevelState.TO_DO;
		
		for(int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].SetActive(isEnabled);
			if(toReveal)
				m_Stars[i].transform.localScale = Vector3.zero;
			else
				m_Stars[i].transform.localScale = Vector3.one;
		}
		
		if(toReveal && updateVisuals)
		{
			RevealButton();
			RevealStarSlots();
		}
		else
		{
			// Without a reveal, OnRevealed runs here directly, matching the call iTween makes
			// after the last star slot.
			OnRevealed();
		}
	}
	
	protected void RevealButton()
	{
		AudioManager.Instance.PlaySFX("SSCICI_RM_NewLocationButton", false, 0.0f, 1.0f);
		
		Hashtable punchArgsTable = new Hashtable();
		punchArgsTable.Add("amount", new Vector3(BUTTON_PUNCH_AMOUNT, BUTTON_PUNCH_AMOUNT, 0.0f));
		punchArgsTable.Add("time", BUTTON_REVEAL_TIME);

		iTween.PunchScale(m_Button.gameObject, punchArgsTable);
	}
	
	protected void RevealStarSlots()
	{
		for(int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].SetActive(true);
			m_Stars[i].transform.localScale = Vector3.zero;
			
			Hashtable argsTable = new Hashtable();
			argsTable.Add("scale", Vector3.one);
			// Slots grow from zero in turn, 0.15 s apart; with 3 slots the last starts at 0.3 s
			// and ends at 1.05 s.
			argsTable.Add("delay", i*STAGGER_DELAY);
			argsTable.Add("time", STAR_SLOT_REVEAL_TIME);
			argsTable.Add("easetype", iTween.EaseType.easeOutBack);

			if(i == m_Stars.Count - 1)
			{
				//only do once for a group of stars
				argsTable.Add("oncomplete", "OnRevealed");
				// iTween calls OnRevealed by name on this game object, so renaming that method
				// breaks the callback.
				argsTable.Add("oncompletetarget", base.gameObject);
			}
			
			iTween.ScaleTo(m_Stars[i].gameObject, argsTable);
		}
		
		AudioManager.Instance.PlaySFX("SSCICI_RM_NewLocationStars", false, 0.2f, 1.0f);
	}
}
