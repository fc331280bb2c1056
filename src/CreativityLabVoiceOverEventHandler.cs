/*
 * Plays the creativity lab's first-time voice lines in response to game events, using saved flags
 * to decide which lines have already been heard. Awake registers the component for seven events,
 * OnDestroy unregisters the same seven, and each event has a private handler of the same name. The
 * handlers share three flags in SaveManager. PART_1 stops the per-section scroller lines, PART_2
 * closes the counter and plate steps, and ITEM_TO_PLATE_VO_HEARD keeps the plate line to one play.
 * Callbacks passed in event arguments go to PlayVO so the caller learns when the line ends.
 */
using System;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

public class CreativityLabVoiceOverEventHandler : VoiceoverEventHandler
{
    protected override void Awake()
    {
        base.Awake();
        GameEvents.Register(GameEvent.OnCreativityLabOpened, this);
        GameEvents.Register(GameEvent.OnCreativityLabScrollerShown, this);
        GameEvents.Register(GameEvent.OnCreativityLabTapLockedItem, this);
        GameEvents.Register(GameEvent.OnCreativityLabCounterFull, this);
        GameEvents.Register(GameEvent.OnTreatMetMinimumRequirements, this);
        GameEvents.Register(GameEvent.OnCreativityLabChainAppears, this);
        GameEvents.Register(GameEvent.OnCreativityLabMapButtonHint, this);
    }

    protected void OnDestroy()
    {
        GameEvents.Unregister(GameEvent.OnCreativityLabOpened, this);
        GameEvents.Unregister(GameEvent.OnCreativityLabScrollerShown, this);
        GameEvents.Unregister(GameEvent.OnCreativityLabTapLockedItem, this);
        GameEvents.Unregister(GameEvent.OnCreativityLabCounterFull, this);
        GameEvents.Unregister(GameEvent.OnTreatMetMinimumRequirements, this);
        GameEvents.Unregister(GameEvent.OnCreativityLabChainAppears, this);
        GameEvents.Unregister(GameEvent.OnCreativityLabMapButtonHint, this);
    }

    private void OnCreativityLabOpened(object sender, params object[] args)
    {
        // The first argument, when present, must be a callback, because a value of another type
        // throws on this direct cast.
        Action<VoiceoverResource> endAction = args.Length >= 1 ? (Action<VoiceoverResource>) args[0] : null;
        if (!SaveManager.Instance.Load("CREATIVITY_LAB_FIRST_ARRIVAL", false))
        {
            // The flag is saved before the line plays, so the intro plays only once even if the
            // lab reopens before the line finishes.
            SaveManager.Instance.Save("CREATIVITY_LAB_FIRST_ARRIVAL", true);
            PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_01"), onEnd: endAction);
        }
        else
        {
            // On later visits nothing plays, but the callback still fires with null so the
            // caller's sequence continues without waiting.
            endAction?.Invoke(null);
        }
    }

    private void OnCreativityLabScrollerShown(object sender, params object[] args)
    {
        // With no argument the appliance section is assumed. Nothing is saved here, so the
        // matching line replays each time a scroller is shown until OnCreativityLabCounterFull
        // sets PART_1. States other than the four listed play nothing.
        eCreativityLabStateId id = args.Length >= 1 ? (eCreativityLabStateId) args[0] : eCreativityLabStateId.APPLIANCE_STATE;
        if (!SaveManager.Instance.Load("CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_1", false))
        {

            if (id == eCreativityLabStateId.APPLIANCE_STATE)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_02"));
            }
            else if (id == eCreativityLabStateId.ICE_CREAM_STATE)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_03"));            
            }
            else if (id == eCreativityLabStateId.SAUCES_STATE)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_05"));            
            }
            else if (id == eCreativityLabStateId.TOPPINGS_STATE)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_04"));
            }
        }
    }

    private void OnCreativityLabTapLockedItem(object sender, params object[] args)
    {
        // A missing first argument leaves the character null, which skips the line, while a
        // missing second argument counts as locked.
        eCharacterId lockedCharacterId = args.Length >= 1 ? (eCharacterId) args[0] : null;
        bool isCharacterLocked = args.Length >= 2 ? (bool) args[1] : true;
        // Taps are ignored while another voiceover is playing. Characters other than the six
        // listed play nothing.
        if (isCharacterLocked && lockedCharacterId != null && !SingletonComponent<VoiceoverManager>.Instance.IsPlaying)
        {
            if (lockedCharacterId == eCharacterId.STRAWBERRY)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_CBCL"));
            }
            else if (lockedCharacterId == eCharacterId.BLUEBERRY)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_SM"));
            }
            else if (lockedCharacterId == eCharacterId.CHERRY)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_SC"));
            }
            else if (lockedCharacterId == eCharacterId.LEMON)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_BB"));
            }
            else if (lockedCharacterId == eCharacterId.ORANGE)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_WC"));
            }
            else if (lockedCharacterId == eCharacterId.RASPBERRY)
            {
                PlayVO(GetVoiceoverResource("CREATIVITYLAB_TILE_JV"));
            }
        }
    }

    private void OnCreativityLabCounterFull(object sender, params object[] args)
    {
        // The check is on PART_2 but the save is PART_1. Setting PART_1 ends the scroller lines.
        // This line can play again on each full counter until OnCreativityLabChainAppears sets
        // PART_2.
        if (!SaveManager.Instance.Load("CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_2", false))
        {
            SaveManager.Instance.Save("CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_1", true);
            PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_06"));
        }
    }

    private void OnTreatMetMinimumRequirements(object sender, params object[] args)
    {
        TreatContainer container = args.Length >= 1 ? (TreatContainer) args[0] : null;
        // All four conditions must hold: a treat with at least one food item, PART_2 not set, and
        // the line not heard before. The heard flag is saved after the play call, so the line
        // plays only once.
        if (container != null &&
            !SaveManager.Instance.Load("CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_2", false) &&
            !SaveManager.Instance.Load("CREATIVITY_LAB_ITEM_TO_PLATE_VO_HEARD", false) &&
            container.FoodItems.Count > 0)
        {
            PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_07"));
            SaveManager.Instance.Save("CREATIVITY_LAB_ITEM_TO_PLATE_VO_HEARD", true);
        }
    }

    private void OnCreativityLabChainAppears(object sender, params object[] args)
    {
        if (!SaveManager.Instance.Load("CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_2", false))
        {
            // Setting both flags also blocks the counter-full and plate lines from playing
            // afterwards, even if the plate line was never heard.
            SaveManager.Instance.Save("CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_2", true);
            SaveManager.Instance.Save("CREATIVITY_LAB_ITEM_TO_PLATE_VO_HEARD", true);
            PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_08"));
        }
    }

    private void OnCreativityLabMapButtonHint(object sender, params object[] args)
    {
        // This uses as, so an argument of the wrong type gives a null callback instead of
        // throwing. No saved flag gates this hint.
        Action<VoiceoverResource> endAction = args.Length >= 1 ? args[0] as Action<VoiceoverResource> : null;
        PlayVO(GetVoiceoverResource("CREATIVITYLAB_FTUX_11"), onEnd: endAction);
    }
    
}
