/*
 * Final tutorial state: it plays the completion voiceover and marks itself done at once. On end it
 * completes the tutorial, and it has no hint and no next state.
 */
using VoiceoverResource = TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource;

public class FtuxCompleteState : InGameFtuxState
{
	public override void OnBegin()
	{
		base.OnBegin();
		PlayVO();
		m_IsStateDone = true;
	}

	public override void OnEnd()
	{
		base.OnEnd();
		base.FtuxContext.CompleteFtux();
	}

	public override string GetNextStateId()
	{
		return null;
	}

	protected override void PlayHint()
	{
	}

	protected override void PlayVO()
	{
		GameEvents.Fire(GameEvent.OnInGameCompleteIceCreamFTUX, this, base.FtuxContext.TreatType);
	}
}
