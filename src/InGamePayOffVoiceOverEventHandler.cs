/*
 * Plays a result voice line for the score carried by the in-game payoff event, registering in
 * Awake and unregistering in OnDestroy.
 */
using TelraTia.Voiceovers;

public class InGamePayOffVoiceOverEventHandler : VoiceoverEventHandler
{
    protected override void Awake()
    {
        base.Awake();
        GameEvents.Register(GameEvent.OnInGamePayOff, this);
    }
    
    protected void OnDestroy()
    {
        GameEvents.Unregister(GameEvent.OnInGamePayOff, this);
    }

    private void OnInGamePayOff(object sender, params object[] args)
    {
        // A missing score becomes -1, which plays nothing. Because negatives are excluded, the
        // first branch fires only for 0. Scores above 3 play nothing.
        int payOff = args.Length >= 1 ? (int) args[0] : -1;
        if (payOff > -1) 
        {
            if (payOff <= 0)
            {
                PlayVO(GetVoiceoverResource("PAYOFF_TRY_AGAIN"));
            }
            else if (payOff == 1)
            {
                PlayVO(GetVoiceoverResource("PAYOFF_1_STAR"));
            }
            else if (payOff == 2)
            {
                PlayVO(GetVoiceoverResource("PAYOFF_GREAT_JOB"));
            }
            else if (payOff == 3)
            {
                PlayVO(GetVoiceoverResource("PAYOFF_PERFECT"));
            }
        }
    }
}
