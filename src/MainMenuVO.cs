/*
 * Plays main-menu voiceover lines for six main-menu game events. Awake registers this handler for
 * each event and OnDestroy unregisters the same six. Each private handler, named after its event,
 * picks a voiceover key, fetches it with GetVoiceoverResource and hands it to PlayVO. Most
 * handlers take an optional Action<VoiceoverResource> from the event arguments and pass it as
 * PlayVO's third argument. Saved flags decide between first-visit and returning lines.
 */
using System;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Event handler for MainMenu VO playback events
/// </summary>
public class MainMenuVoiceOverEventHandler : VoiceoverEventHandler
{
	/// <summary>
	/// base.Awake runs before registering; any event added to this list also needs a matching
	/// Unregister in OnDestroy.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		GameEvents.Register(GameEvent.OnMainMenuOpened, this);
		GameEvents.Register(GameEvent.OnMainMenuAreaSelected, this);
		GameEvents.Register(GameEvent.OnMainMenuInactivity, this);
		GameEvents.Register(GameEvent.OnMainMenuLocationTapped, this);
		GameEvents.Register(GameEvent.OnMainMenuNewAreasAvailable, this);
		GameEvents.Register(GameEvent.OnMainMenuAreasCompleteNeedStars, this);
	}

	/// <summary>
	/// Mirrors Awake event for event; keep both lists in step when adding or removing an event.
	/// </summary>
	protected void OnDestroy()
	{
		GameEvents.Unregister(GameEvent.OnMainMenuOpened, this);
		GameEvents.Unregister(GameEvent.OnMainMenuAreaSelected, this);
		GameEvents.Unregister(GameEvent.OnMainMenuInactivity, this);
		GameEvents.Unregister(GameEvent.OnMainMenuLocationTapped, this);
		GameEvents.Unregister(GameEvent.OnMainMenuNewAreasAvailable, this);
		GameEvents.Unregister(GameEvent.OnMainMenuAreasCompleteNeedStars, this);
	}

	private void OnMainMenuOpened(object sender, params object[] args)
	{
		Action<VoiceoverResource> resource = null;

		// The callback is optional and stays null with no arguments; a first argument of another
		// type throws InvalidCastException.
		if (args.Length >= 1) { resource = (Action<VoiceoverResource>)args[0]; }

		//if first time playing the game
		if (!SaveManager.Instance.Load("FIRST_TIME_LAUNCHING", false))
		{
			// The flag is saved before playing, so only the first open on fresh save data plays
			// the welcome line; every later open reads true and plays the welcome-back line.
			SaveManager.Instance.Save("FIRST_TIME_LAUNCHING", true);
			PlayVO(GetVoiceoverResource("MAIN_MENU_WELCOME"), null, resource);
		}
		else
		{
			PlayVO(GetVoiceoverResource("MAIN_MENU_WELCOME_BACK"), null, resource);
		}
	}

	private void OnMainMenuInactivity(object sender, params object[] args)
	{
		Action<VoiceoverResource> resource = null;
		bool allAreasUnlocked = false;

		// Arguments are matched by type, not position, so their order does not matter; if several
		// bools or callbacks arrive, the last of each wins and other types are ignored.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] is bool)
			{
				allAreasUnlocked = (bool)args[i];
			}
			else if (args[i] is Action<VoiceoverResource>)
			{
				resource = (Action<VoiceoverResource>)args[i];
			}
		}

		// Plays only while WorldMapHasBeenRevealed is still false (its default when unsaved) and
		// the event reported all areas unlocked; otherwise nothing plays and the callback is not
		// invoked.
		if (!SaveManager.Instance.Load("WorldMapHasBeenRevealed", false) && allAreasUnlocked)
		{
			//play "Select an Area to get started" VO
			PlayVO(GetVoiceoverResource("MAIN_MENU_SELECT_AREA"), null, resource);
		}
	}

	private void OnMainMenuLocationTapped(object sender, params object[] args)
	{
		// With no arguments the area defaults to STRAWBERRY, so an empty event plays the
		// COOLBREEZE_NAME line; the callback, if any, must come second.
		eCharacterId currentArea = (args.Length >= 1) ? (eCharacterId)args[0] : eCharacterId.STRAWBERRY;
		Action<VoiceoverResource> resource = (args.Length >= 2) ? (Action<VoiceoverResource>)args[1] : null;

		if (currentArea != null)
		{
			// Six areas map to fixed voiceover keys; any other area plays nothing.
			if (currentArea == eCharacterId.STRAWBERRY)
			{
				PlayVO(GetVoiceoverResource("COOLBREEZE_NAME"), null, resource);
			}
			else if (currentArea == eCharacterId.BLUEBERRY)
			{
				PlayVO(GetVoiceoverResource("SNOWCONE_NAME"), null, resource);
			}
			else if (currentArea == eCharacterId.CHERRY)
			{
				PlayVO(GetVoiceoverResource("SUPERSTAR_NAME"), null, resource);
			}
			else if (currentArea == eCharacterId.LEMON)
			{
				PlayVO(GetVoiceoverResource("BANANABEACH_NAME"), null, resource);
			}
			else if (currentArea == eCharacterId.ORANGE)
			{
				PlayVO(GetVoiceoverResource("WESTWARDCANYON_NAME"), null, resource);
			}
			else if (currentArea == eCharacterId.RASPBERRY)
			{
				PlayVO(GetVoiceoverResource("JUNGLEBERRY_NAME"), null, resource);
			}
		}
	}

	private void OnMainMenuAreaSelected(object sender, params object[] args)
	{
		// Both branches play the same line; when an argument is present, the first one must be the
		// callback.
		if (args.Length > 0)
		{
			Action<VoiceoverResource> resource = (Action<VoiceoverResource>)args[0];
			PlayVO(GetVoiceoverResource("MAIN_MENU_SELECT_FIRST_AREA"), null, resource);
		}
		else
		{
			PlayVO(GetVoiceoverResource("MAIN_MENU_SELECT_FIRST_AREA"));
		}
	}

	private void OnMainMenuNewAreasAvailable(object sender, params object[] args)
	{
		PlayVO(GetVoiceoverResource("MAIN_MENU_OTHER_AREAS_AVAIL"));
	}

	private void OnMainMenuAreasCompleteNeedStars(object sender, params object[] args)
	{
		// Expects the callback as the first argument; an empty argument list throws
		// IndexOutOfRangeException.
		PlayVO(GetVoiceoverResource("AREAS_ALL_COMPLETE_STARS"), null, (Action<VoiceoverResource>)args[0]);
	}
}
