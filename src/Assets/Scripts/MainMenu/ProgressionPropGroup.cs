/*
 * Shows or hides a set of props tied to one level index, and fires a single completion callback
 * once every prop has reported done. RevealProps starts each prop with a staggered delay and
 * routes every prop's finish through PropDone, which counts completions against the prop count.
 * SetCorrectLevelForMonument can overwrite the level index from monument trigger data, so
 * MainMenuManager calls it before it compares LevelIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Progression prop group.
/// </summary>
public class ProgressionPropGroup : MonoBehaviour
{
	public enum eState
	{
		HIDDEN,
		REVEALED
	}
	
	private const float STAGGER_DELAY = 0.2f;

	[SerializeField]
	protected int m_LevelIndex;
	[SerializeField]
	protected List<ProgressionProp> m_Props = new List<ProgressionProp>();
	protected eState m_State = eState.HIDDEN;
	protected int m_numPropsFinished = 0;
	protected Action m_OnDone;

	public int LevelIndex
	{
		get { return m_LevelIndex; }
	}

	/// <summary>
	/// Hide the props.
	/// </summary>
	public void HideProps()
	{
		// An inactive group keeps its state and props untouched.
		if (gameObject.activeSelf == false)
		{
			return;
		}

		m_State = eState.HIDDEN;

		foreach (ProgressionProp prop in m_Props)
		{
			prop.Hide();
		}
	}

	/// <summary>
	/// Reveal the props.
	/// </summary>
	public void RevealProps(AudioClip[] audioClips, bool immediate = false, Action onDone = null)
	{
		// On an inactive group nothing runs, so onDone is never called.
		if (gameObject.activeSelf == false)
		{
			return;
		}

		m_numPropsFinished = 0;
		m_OnDone = onDone;

		// With no props, or when the group is already revealed, the callback fires at once,
		// because the counter is preset to the prop count and the single PropDone call reaches the
		// threshold.
		if (m_Props.Count == 0 || m_State == eState.REVEALED)
		{
			m_numPropsFinished = m_Props.Count;
			PropDone();
		}

		if (m_State != eState.REVEALED)
		{
			m_State = eState.REVEALED;

			int clipIndex = 0;
			for (int i = 0; i < m_Props.Count; i++)
			{
				AudioClip clip = null;
				// A clip is picked only for animated reveals, and clipIndex moves on only for
				// props that take a sound. With two clips and props A, B (SkipSFX) and C, A gets
				// clip 0 and C gets clip 1.
				if (!immediate && audioClips != null && audioClips.Length > 0 && !m_Props[i].SkipSFX)
				{
					clip = audioClips[clipIndex%audioClips.Length];
					clipIndex++;
				}
				
				// Prop i starts after i * 0.2 seconds, so the fourth prop starts after 0.6 s.
				m_Props[i].Reveal(i * STAGGER_DELAY, immediate, clip, PropDone);
			}
		}
	}

	public void SetCorrectLevelForMonument(eCharacterId characterId)
	{
		List<MonumentRewardInfo> monumentRewards = new List<MonumentRewardInfo>();
		MonumentProgressionProp monumentProp = null;
		for (int i = 0; i < m_Props.Count; i++)
		{
			if (m_Props[i] is MonumentProgressionProp)
			{
				monumentRewards = AchievementManager.Instance.GetMonumentInfoForCharacter(characterId);
				monumentProp = (m_Props[i] as MonumentProgressionProp);
			}
		}

		//order the monument triggers in increasing numerically ordered
		if (monumentRewards.Count > 0 && monumentProp != null)
		{
			monumentRewards.Sort((MonumentRewardInfo x, MonumentRewardInfo y) =>
			{
				return x.Trigger.TriggerNumber.CompareTo(y.Trigger.TriggerNumber);
			});

			// Monumentindex picks among this character's triggers in ascending order. Trigger
			// numbers are reduced by one, so trigger 3 becomes level index 2. An index past the
			// end leaves m_LevelIndex as serialized.
			if (monumentProp.Monumentindex < monumentRewards.Count)
			{
				//use the trigger of this monument as the level index
				m_LevelIndex = monumentRewards[monumentProp.Monumentindex].Trigger.TriggerNumber - 1;
			}
		}

	}

	/// <summary>
	/// Props the done.
	/// </summary>
	private void PropDone()
	{
		m_numPropsFinished++;

		if (m_numPropsFinished >= m_Props.Count)
		{
			if (m_OnDone != null)
			{
				m_OnDone();
				m_OnDone = null;
			}
		}
	}
}
