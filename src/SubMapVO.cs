/*
 * Plays sub-map voiceover lines for thirteen sub-map events. Awake registers this handler for each
 * event and OnDestroy unregisters the same set. Each private handler, named after its event, reads
 * positional arguments, checks state through AchievementManager, VoiceoverManager or FlowManager,
 * and calls PlayVO with a key from GetVoiceoverResource. Several handlers forward an optional
 * Action<VoiceoverResource> to PlayVO; when they decide not to play, they invoke it with null so
 * the caller still hears back. One line is delayed through a coroutine started by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Event handler for SubMap VO playback events
/// </summary>
public class SubMapVoiceOverEventHandler : VoiceoverEventHandler
{
	/// <summary>
	/// A reward content entry equal to this switches a supply-drop opening to the soft ice cream
	/// line.
	/// </summary>
	protected const string SOFT_APPLIANCE		= "Soft";
	
	private const string MAIN_MENU_KEY			= "MAIN_MENU";
	private const string GAME_KEY				= "PAYOFF_POPUP";
	/// <summary>
	/// Stars per completed level; a fully starred area holds levels cleared times this.
	/// </summary>
	private const float MAX_NUMBER_OF_STARS		= 3.0f;

	protected override void Awake()
	{
		base.Awake();

		GameEvents.Register(GameEvent.OnSubMapOpened, this);
		GameEvents.Register(GameEvent.OnSubMapInactivity, this);
		GameEvents.Register(GameEvent.OnSubMapRewardLanded, this);
		GameEvents.Register(GameEvent.OnSubMapRewardOpened, this);
		GameEvents.Register(GameEvent.OnSubMapFirstCrate, this);
		GameEvents.Register(GameEvent.OnSubMapCrateInactivity, this);
		GameEvents.Register(GameEvent.OnSubMapChestRequirementNotMet, this);
		GameEvents.Register(GameEvent.OnSubMapCreativityLabFTUXButtonShow, this);
		GameEvents.Register(GameEvent.OnSubMapFirstLevelRevealDone, this);
		GameEvents.Register(GameEvent.OnSubMapRevealSequence, this);
		GameEvents.Register(GameEvent.OnSubMapTruckUpgraded, this);
		GameEvents.Register(GameEvent.OnSubMapGarageTappedFarAway, this);
		GameEvents.Register(GameEvent.OnSubMapGarageRevealed, this);
	}

	/// <summary>
	/// Mirrors Awake; an event added there needs a matching Unregister here.
	/// </summary>
	protected void OnDestroy()
	{
		GameEvents.Unregister(GameEvent.OnSubMapOpened, this);
		GameEvents.Unregister(GameEvent.OnSubMapInactivity, this);
		GameEvents.Unregister(GameEvent.OnSubMapRewardLanded, this);
		GameEvents.Unregister(GameEvent.OnSubMapRewardOpened, this);
		GameEvents.Unregister(GameEvent.OnSubMapFirstCrate, this);
		GameEvents.Unregister(GameEvent.OnSubMapCrateInactivity, this);
		GameEvents.Unregister(GameEvent.OnSubMapChestRequirementNotMet, this);
		GameEvents.Unregister(GameEvent.OnSubMapCreativityLabFTUXButtonShow, this);
		GameEvents.Unregister(GameEvent.OnSubMapFirstLevelRevealDone, this);
		GameEvents.Unregister(GameEvent.OnSubMapRevealSequence, this);
		GameEvents.Unregister(GameEvent.OnSubMapTruckUpgraded, this);
		GameEvents.Unregister(GameEvent.OnSubMapGarageTappedFarAway, this);
		GameEvents.Unregister(GameEvent.OnSubMapGarageRevealed, this);
	}

	private void OnSubMapOpened(object sender, params object[] args)
	{
		// Get the Character ID.
		eCharacterId characterId = (args.Length >= 1) ? (eCharacterId)args[0] : null;
		
		// this is the FTUX submap open view.
		if (FlowManager.Instance.LastActiveViewKey == MAIN_MENU_KEY)
		{
			// Runs only when the last active view was the main menu and a character was passed.
			if (args.Length > 0)
			{
				int numberOfLevelsCleared = AchievementManager.Instance.GetNumLevelsCompleted(characterId);
				// Example: 5 levels with 5 cleared and 12 stars gives hasAchieved true and 12
				// against 5 × 3 = 15, so the find-all-stars line plays; with 15 stars nothing
				// plays.
				bool hasAchieved = (AchievementManager.Instance.GetNumberOfLevels(characterId) == numberOfLevelsCleared ? true : false);

				bool allStarsCollected = false;
				if (hasAchieved)
				{
					allStarsCollected = (AchievementManager.Instance.GetNumberOfStars(characterId) == (numberOfLevelsCleared * MAX_NUMBER_OF_STARS) ? true : false);
				}
				
				if (hasAchieved && !allStarsCollected)
				{
					PlayVO(GetVoiceoverResource("AREAS_FIND_ALL STARS"));
				}
			}
		}
	}

	private void OnSubMapInactivity(object sender, params object[] args)
	{
		Action<VoiceoverResource> resource = null;
		// Argument layout: [0] level-hint bool, [2] callback, [3] SubMapTruck; each is read only
		// when the count reaches its index.
		if (args.Length >= 3) { resource = (Action<VoiceoverResource>)args[2]; }

		SubMapTruck truckMapGarage = null;
		if (args.Length >= 4) { truckMapGarage = (SubMapTruck)args[3]; }

		// Plays only when nothing else is playing, a truck was passed and no monuments are
		// unlocked; otherwise the callback, if any, is invoked with null.
		if (!VoiceoverManager.Instance.IsPlaying && truckMapGarage != null && AchievementManager.Instance.GetNumberOfMonumentsUnlocked() <= 0)
		{
			bool showLevelHint = (args.Length >= 1) ? (bool)args[0] : false;

			if (showLevelHint)
			{
				PlayVO(GetVoiceoverResource("AREA_TAP_LEVEL_HINT"), null, resource);
			}
			else
			{
				PlayVO(GetVoiceoverResource("AREA_TAP_PLAY"), null, resource);
			}
		}
		else if (resource != null)
		{
			resource.Invoke(null);
		}
	}

	private void OnSubMapRewardLanded(object sender, params object[] args)
	{
		// A non-null first argument that is not a SupplyDropRewardContext throws
		// InvalidCastException.
		SupplyDropRewardContext supplyDropRewardContext = (args.Length >= 1) ? (SupplyDropRewardContext)args[0] : null;

		if (supplyDropRewardContext != null)
		{
			//pop-up got chest info
			if (supplyDropRewardContext.SupplyDropInfo is ChestRewardInfo)
			{
				PlayVO(GetVoiceoverResource("SUPPLY_DROP_CHEST"));
			}
			else if (supplyDropRewardContext.SupplyDropInfo is CrateRewardInfo)
			{
				PlayVO(GetVoiceoverResource("SUPPLY_DROP_CRATE"));
			}
		}
	}

	private void OnSubMapFirstCrate(object sender, params object[] args)
	{
		// Skips chests, and plays the tap hint only while no crate has yet been rewarded.
		if (args.Length >= 1 && !(args[0] is ChestRewardContext)) // if we're not seeing a chest...
		{
			if (AchievementManager.Instance.GetNumCratesRewarded() < 1) // if this is the first time seeing a crate...
			{
				PlayVO(GetVoiceoverResource("GIFTBOX_TAP"));
			}
		}
	}

	private void OnSubMapCrateInactivity(object sender, params object[] args)
	{
		// FTUX 001
		int clicksCount = (args.Length >= 1) ? (int)args[0] : 0;
		// Zero clicks, or no argument, gives the first tap hint; any other count gives the
		// keep-tapping line.
		if (clicksCount == 0)
		{
			PlayVO(GetVoiceoverResource("GIFTBOX_TAP"));
		}
		// FTUX 002
		else
		{
			PlayVO(GetVoiceoverResource("GIFTBOX_KEEP_TAPPING"));
		}
	}

	private void OnSubMapChestRequirementNotMet(object sender, params object[] args)
	{
		// Expects the callback as the first argument; an empty argument list throws
		// IndexOutOfRangeException.
		PlayVO(GetVoiceoverResource("TREASURE_CHEST_LOCKED"), null, (Action<VoiceoverResource>)args[0]);
	}

	private void OnSubMapTruckUpgraded(object sender, params object[] args)
	{
		PlayVO(GetVoiceoverResource("GARAGE_TRUCK_UPGRADED"));
	}

	private void OnSubMapGarageTappedFarAway(object sender, params object[] args)
	{
		Action<VoiceoverResource> resource = (args.Length >= 1) ? (Action<VoiceoverResource>)args[0] : null;
		PlayVO(GetVoiceoverResource("GARAGE_TAP_FARAWAY"), null, resource);
	}

	private void OnSubMapGarageRevealed(object sender, params object[] args)
	{
		Action<VoiceoverResource> resource = (args.Length >= 1) ? (Action<VoiceoverResource>)args[0] : null;
		PlayVO(GetVoiceoverResource("STORE_FTUX_01_STARTER"), null, resource);
	}

	private void OnSubMapRewardOpened(object sender, params object[] args)
	{
		// A ChestRewardContext plays the chest line; everything else is treated as a supply drop.
		if (args.Length >= 1 && args[0] is ChestRewardContext) // chest?
		{
			PlayVO(GetVoiceoverResource("RandomChestOpen"));
		}
		else // is it a supply drop?
		{ 
			bool isContentSoft = false;

			// Get Supply drop info.
			SupplyDropRewardContext supplyDropRewardContext = (args.Length >= 1) ? (SupplyDropRewardContext)args[0] : null;
			// A first argument of any other non-null type throws InvalidCastException; with no
			// arguments the crate line plays.
			if (supplyDropRewardContext != null)
			{
				// This is a supply drop popos. check to see if any content has softserve icons.
				SupplyDropRewardInfo supplyDropRewardInfo = supplyDropRewardContext.SupplyDropInfo;
				List<string> rewardContentList	= supplyDropRewardInfo.RewardContent;

				// One Soft entry anywhere is enough; for example ["Coins", "Soft"] gives the ice
				// cream line.
				for (int i = 0; i <rewardContentList.Count; i++) 
				{
					// if found, play different VO
					if (rewardContentList[i] == SOFT_APPLIANCE)
					{
						isContentSoft = true;
					}
				}
			}

			// Finaly play VO
			if (isContentSoft)
			{
				PlayVO(GetVoiceoverResource("GIFTBOX_SOFT_ICECREAM"));
			}
			else
			{
				PlayVO(GetVoiceoverResource("RandomCrateOpen"));
			}
		}
	}

	private void OnSubMapCreativityLabFTUXButtonShow(object sender, params object[] args)
	{
		PlayVO(GetVoiceoverResource("CREATIVITYLAB_APPEARS"));
	}

	private void OnSubMapFirstLevelRevealDone(object sender, params object[] args)
	{
		// not on "the way back"
		if (AchievementManager.Instance.GetNumberOfMonumentsUnlocked() <= 0) 
		{
			// The boxed argument must be a float; an int or double throws InvalidCastException on
			// unboxing.
			float delay = (args.Length >= 1) ? (float)args[0] : 0.0f;
			// StartCoroutine with a string finds the coroutine by name on this component, so
			// renaming DelayOnSubMapFirstLevelRevealDoneVO breaks this call without a compile
			// error.
			StartCoroutine( "DelayOnSubMapFirstLevelRevealDoneVO", delay);
		}
	}

	private void OnSubMapRevealSequence(object sender, params object[] args)
	{
		// Get the Character ID.
		eCharacterId characterId = (args.Length >= 1) ? (eCharacterId)args[0] : null;

		// Arguments: [0] character, [1] callback, [2] reveal-trigger flag, each null or false when
		// missing.
		Action<VoiceoverResource> resource	= (args.Length >= 2) ? (Action<VoiceoverResource>)args[1] : null;

		// did a reveal sequence trigger while we are playing?
		bool isRevealSequenceTrigger = (args.Length >= 3) ? (bool)args[2] : false;

		// not on "the way back"
		if ( isRevealSequenceTrigger && characterId != null 
			&& AchievementManager.Instance.GetNumLevelsCompleted(characterId) == 1)
		{
			// Plays only for a reveal trigger when exactly one level of that character is
			// completed; otherwise the callback is invoked with null.
			PlayVO(GetVoiceoverResource("AREA_LEVEL1_COMPLETE"), null, resource);
		}
		// no first time levels but we still play
		else if (resource != null)
		{
			resource.Invoke(null);
		}
	}

	private IEnumerator DelayOnSubMapFirstLevelRevealDoneVO(float time)
	{
		// WaitForSeconds uses scaled time, so the delay stretches while Time.timeScale is below 1.
		yield return new WaitForSeconds(time);
		// Plays without a callback, and the monument check was made when the event arrived, not
		// after the wait.
		PlayVO(GetVoiceoverResource("AREA_TAP_PLAY"));
	}
}
