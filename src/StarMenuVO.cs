/*
 * Plays a character-specific line when a chest on the star menu is tapped. Awake registers for
 * OnStarMenuChestTapped, OnDestroy unregisters it, and the handler maps the tapped character to a
 * voiceover key.
 */
using TelraTia.Voiceovers;

/// <summary>
/// Event handler for StarMenu VO playback events
/// </summary>
public class StarMenuVoiceOverEventHandler : VoiceoverEventHandler
{
	protected override void Awake()
	{
		base.Awake();

		GameEvents.Register(GameEvent.OnStarMenuChestTapped, this);
	}

	protected void OnDestroy()
	{
		GameEvents.Unregister(GameEvent.OnStarMenuChestTapped, this);
	}

	private void OnStarMenuChestTapped(object sender, params object[] args)
	{
		// Character is the first argument and is null if absent; didOpen is the second and
		// defaults to true, so a one-argument event counts as opened.
		eCharacterId character		=  (args.Length >= 1) ? (eCharacterId)args[0] : null;
		bool didOpen				=  (args.Length >= 2) ? (bool)args[1] : true;

		// protection to make sure it only plays when the chest opens & isn't currently playing
		if (didOpen && character != null && !VoiceoverManager.Instance.IsPlaying)
		{
			// Nothing plays while another voiceover is playing, and only these six characters have
			// a line; any other character plays nothing.
			if (character == eCharacterId.STRAWBERRY)
			{
				PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_CBCL"));
			}
			else if (character == eCharacterId.BLUEBERRY)
			{
				PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_SM"));
			}
			else if (character == eCharacterId.CHERRY)
			{
				PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_SC"));
			}
			else if (character == eCharacterId.LEMON)
			{
				PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_BB"));
			}
			else if (character == eCharacterId.ORANGE)
			{
				PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_WC"));
			}
			else if (character == eCharacterId.RASPBERRY)
			{
				PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_JV"));
			}
		}
	}
}
