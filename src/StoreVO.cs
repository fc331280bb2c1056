/*
 * Plays a character-specific store line when the store opens. Awake registers for OnStoreOpened,
 * OnDestroy unregisters it, and OnStoreOpened maps the character to a voiceover key and passes the
 * caller's callback on to PlayVO.
 */
using System;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Event handler for Store VO playback events
/// </summary>
public class StoreVoiceOverEventHandler : VoiceoverEventHandler
{
	
	private const string MAIN_MENU_KEY = "MAIN_MENU";
	private const string CREATIVITY_LAB_KEY = "CREATIVITY_LAB";

	protected override void Awake()
	{
		base.Awake();

		GameEvents.Register(GameEvent.OnStoreOpened, this);
	}

	protected void OnDestroy()
	{
		GameEvents.Unregister(GameEvent.OnStoreOpened, this);
	}

	private void OnStoreOpened(object sender, params object[] args)
	{
		// Character comes first and callback second, each null when absent; with no character
		// nothing plays, so the callback is not passed on either.
		eCharacterId character		= (args.Length >= 1) ? (eCharacterId)args[0] : null;
		Action<VoiceoverResource> resource	= (args.Length >= 2) ? (Action<VoiceoverResource>)args[1] : null;

		if (character != null)
		{
			// Six characters each have a NEW_STORE key; any other character plays nothing.
			if (character == eCharacterId.STRAWBERRY)
			{
				PlayVO(GetVoiceoverResource("STRAWBERRY_NEW_STORE"), null, resource);
			}
			else if (character == eCharacterId.BLUEBERRY)
			{
				PlayVO(GetVoiceoverResource("BLUEBERRY_NEW_STORE"), null, resource);
			}
			else if (character == eCharacterId.CHERRY)
			{
				PlayVO(GetVoiceoverResource("CHERRY_NEW_STORE"), null, resource);
			}
			else if (character == eCharacterId.LEMON)
			{
				PlayVO(GetVoiceoverResource("LEMON_NEW_STORE"), null, resource);
			}
			else if (character == eCharacterId.ORANGE)
			{
				PlayVO(GetVoiceoverResource("ORANGE_NEW_STORE"), null, resource);
			}
			else if (character == eCharacterId.RASPBERRY)
			{
				PlayVO(GetVoiceoverResource("RASPBERRY_NEW_STORE"), null, resource);
			}
		}
	}
}
