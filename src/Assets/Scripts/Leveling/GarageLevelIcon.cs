/*
 * Shows a sub-map garage whose lights, signs, door and conveyor follow its level state, and runs a
 * timed repair sequence. StartRepairSequence unlocks the lock if it is still locked, pauses music
 * and starts RepairVFX. RepairVFX scales the garage, wobbles the top truck with confetti, opens
 * the door and then the conveyor, and finally calls GarageSequenceComplete. GarageSequenceComplete
 * passes TargetMapNode to OnGarageSequenceComplete once. m_IsInUpgradeSequence mutes the bounce
 * sound while the sequence runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

public class GarageLevelIcon : LevelIcon 
{
	/// <summary>
	/// Saved flag: once it is true, UpdateVisuals no longer starts the first-time tap hint.
	/// </summary>
	public const string SUB_MAP_GARAGE_FTUX_SEEN_SEEN_KEY = "SUB_MAP_GARAGE_FTUX_SEEN_KEY";

	private static readonly Vector3 HINT_SCALE  = new Vector3(1.05f, 1.05f, 1f);
	private const float SPRING_WOBBLE_AMOUNT    = 45f;
	private const float REVEAL_TIME             = 2f;
	private const float REPAIR_TIME             = 2f;

	[Header("Garage Assets")]
	[SerializeField] private GameObject m_GarageObject               = null;
    [SerializeField] private GameObject m_TopTruck                   = null;
	[SerializeField] private LockIcon m_Lock                         = null;
	[SerializeField] private ScalingAnimationInfo m_ScalingAnimation = null;
	[SerializeField] private SignFlashController m_Flash             = null;
	[SerializeField] private GarageEntranceItem m_Conveyor           = null;
	[SerializeField] private GarageDoor m_Door                       = null; 

	[Header("VFX")]
	[SerializeField] private List<Spotlight> m_Spotlights           = new List<Spotlight>();
	[SerializeField] private List<Flicker> m_Flickers               = new List<Flicker>();
	[SerializeField] private List<ParticleSystem> m_Confettis       = new List<ParticleSystem>();
    [SerializeField] private List<ParticleSystem> m_RepairParticles = new List<ParticleSystem>();

	[Header("Alternate Props")]
	[SerializeField] private List<ProgressionProp> m_AlternateProps = new List<ProgressionProp>();

	[Header("Hints")]
	[SerializeField] private SubMapTapHint m_TapHint = null;

	[Header("SFX")]
	[SerializeField] private AudioClip m_GarageSequenceSFX = null;
	[SerializeField] private AudioClip m_GarageBounceSFX = null;

	private PulseHint m_PulseHint;
	private bool m_IsActive = true;
	private bool m_IsInUpgradeSequence;
	private System.Action m_OnUnlockVoDone;

	public bool IsActive 
	{
		get { return m_IsActive; }
	}

	public bool IsPurchased
	{
		get { return !m_Lock.IsLocked; }
	}

	public MapNode TargetMapNode { get; set; }
	public System.Action<MapNode, bool> OnGarageSequenceComplete { get; set; }
	
	/// <summary>
	/// Alternate props are shown exactly when the garage is hidden, and the lock changes without
	/// particles.
	/// </summary>
	public void SetEnabled(bool enable, bool lockActive)
	{
		gameObject.SetActive(enable);
		m_Lock.ToggleLock(lockActive, showParticles: false);
		m_AlternateProps.ForEach(p => p.gameObject.SetActive(!enable));
		m_IsActive = enable;
	}    

    public void Pulse(System.Action onDone=null)
	{
		// The PulseHint is added on the first call and reused after that.
		if (m_PulseHint == null)
		{
			m_PulseHint = m_GarageObject.AddComponent<PulseHint>();
		}

		m_PulseHint.HintScale = HINT_SCALE;
		m_PulseHint.PlayHint(false, onDone);
    }

    public void Unlock(System.Action onDone=null)
	{
		m_Lock.ToggleLock(false, showParticles: true);

		// onDone is stored only in the LOCKED state, and it runs when OnUnlockVoDone is invoked
		// through the callback passed with the event.
		if (m_LevelState == LevelIcon.eLevelState.LOCKED)
		{
			m_OnUnlockVoDone = onDone;
			System.Action<VoiceoverResource> onComplete = OnUnlockVoDone;
			GameEvents.Fire(GameEvent.OnSubMapGarageTappedFarAway, this, onComplete);
		}
    }

	public void StartRepairSequence()
	{
		if (m_Lock.IsLocked)
		{
			Unlock();
		}
		AudioManager.Instance.PauseMusic();
		AudioManager.Instance.PlaySFX(m_GarageSequenceSFX);
		// The sequence runs for REPAIR_TIME (2 s), and GarageSequenceComplete then receives true.
		this.StartStoppableCoroutine(RepairVFX(REPAIR_TIME, GarageSequenceComplete));            
    }

	public void GarageSequenceComplete(bool truckUpgraded)
	{
		m_IsInUpgradeSequence = false;

		if (OnGarageSequenceComplete != null)
		{
			OnGarageSequenceComplete(TargetMapNode, truckUpgraded);
			// Clearing the listener after one call keeps a later sequence from notifying a stale
			// handler.
			OnGarageSequenceComplete = null;
		}
	}
	
	protected override void UpdateVisuals(bool immediate=false)
	{
		// Flickers run unless the state is LOCKED, spotlights run only when it is COMPLETE, and
		// signs flash only for TO_DO.
		m_Flickers.ForEach(flicker => flicker.IsEnabled = (m_LevelState != LevelIcon.eLevelState.LOCKED));
		m_Spotlights.ForEach(spot => spot.SetEnabled(m_LevelState == LevelIcon.eLevelState.COMPLETE));
		m_Flash.FlashSigns(m_LevelState == LevelIcon.eLevelState.TO_DO);

		if (m_LevelState == LevelIcon.eLevelState.COMPLETE)
		{
			m_Door.Open(true);
			m_Conveyor.Open(true);
		}
		else
		{
			m_Conveyor.Close(true);
			m_Door.Close(true);
		}

		// The flag is saved before the hint starts, so the hint appears once across sessions.
		if (m_TapHint != null && m_LevelState != LevelIcon.eLevelState.LOCKED && !SaveManager.Instance.Load(SUB_MAP_GARAGE_FTUX_SEEN_SEEN_KEY, false))
		{
			SaveManager.Instance.Save(SUB_MAP_GARAGE_FTUX_SEEN_SEEN_KEY, true);
			m_TapHint.StartHintWithDelay();
		}

		OnRevealed();
	}

	protected override void OnButtonFired()
	{
        // The wobble plays before the click is forwarded to ButtonFired.
        SpringWobble();

        if (ButtonFired != null)
		{
			ButtonFired();
		}
	}
	
	private void ActivateLights(bool enable)
	{
		m_Flickers.ForEach(flicker => flicker.IsEnabled = enable);
		m_Spotlights.ForEach(spotlight => spotlight.SetEnabled(enable));
	}
	
	private void SpringWobble()
	{
		if (m_TopTruck != null)
		{
			if (!m_IsInUpgradeSequence)
			{
				AudioManager.Instance.PlaySFX(m_GarageBounceSFX);
			}

			// Stopping the running tween and resetting the rotation keeps repeated taps from
			// stacking punches on a tilted truck.
			iTween.Stop(m_TopTruck);
			m_TopTruck.transform.localRotation = Quaternion.identity;
			Hashtable pars          = new Hashtable();
			// Punches the truck 45 degrees on z over REVEAL_TIME (2 s).
			pars.Add("z",     SPRING_WOBBLE_AMOUNT);
			pars.Add("time",  REVEAL_TIME);
			iTween.PunchRotation(m_TopTruck, pars);
		}
	}
	
	private void Confetti()
	{
		m_Confettis.ForEach(confetti => confetti.Play());
		// This resumes the music that StartRepairSequence paused.
		AudioManager.Instance.PlayMusic();
	}
	
	private void RevealVFX()
	{
		SpringWobble();
		Confetti();
	}
	
	private IEnumerator RepairVFX(float duration, System.Action<bool> onDone)
	{
		// Set for the whole sequence and cleared only by GarageSequenceComplete.
		m_IsInUpgradeSequence = true;
		m_RepairParticles.ForEach(particle => particle.Play());
		ActivateLights(true);
		m_Flash.AllSignsOn();

		// The ratio is time/duration, so one second into two gives 0.5. The loop stops once time
		// reaches duration, so the last sampled ratio is below 1, and the scale is set to one
		// afterwards.
		if (duration > 0)
		{
			float time = 0;
			while (time < duration)
			{
				if (m_ScalingAnimation != null)
				{
					m_GarageObject.transform.localScale = m_ScalingAnimation.GetScaleForRatio(time / duration);
				}

				time += Time.deltaTime;
				yield return null;
			}
		}

		m_GarageObject.transform.localScale = Vector3.one;
		RevealVFX();

		yield return new WaitForSeconds(1f);

		// The conveyor opens only after the door finishes. The wait adds both sequence times plus
		// 0.1 s before reporting completion.
		m_Door.Open(false, () => m_Conveyor.Open(false));
		yield return new WaitForSeconds(m_Door.SequenceTime + m_Conveyor.SequenceTime + 0.1f);

		if (onDone != null)
		{
			onDone(true);
		}
	}

	private void OnUnlockVoDone(VoiceoverResource vo)
	{
		// Clearing the callback after one call stops a repeated voiceover completion from running
		// it again.
		if (m_OnUnlockVoDone != null) 
		{
			m_OnUnlockVoDone();
			m_OnUnlockVoDone = null;
		}
	}
}
