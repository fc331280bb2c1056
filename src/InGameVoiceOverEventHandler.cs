/*
 * Plays the first-time tutorial voice lines for each treat type during normal play, plus
 * special-customer lines, by mapping event arguments to resource keys. Awake registers for sixteen
 * events, OnDestroy unregisters the same sixteen, and each event has a private handler named after
 * it. Most handlers read a treat type from the first argument and an end callback from the second,
 * then pick one key per treat type. Passing the callback to PlayVO lets the caller wait for the
 * line before moving on. Some handlers call the callback directly with null when they have nothing
 * to play, while others then never call it. Two saved flags keep the mixed-flavour lines to one
 * play each.
 */
using System;
using System.Collections.Generic;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

public class InGameVoiceOverEventHandler : VoiceoverEventHandler
{
    protected override void Awake()
    {
        base.Awake();
        GameEvents.Register(GameEvent.OnInGameGetContainerFTUX, this);
        GameEvents.Register(GameEvent.OnInGameGetFillingsFTUX, this);
        GameEvents.Register(GameEvent.OnInGameGetStartMachineFTUX, this);
        GameEvents.Register(GameEvent.OnInGameGiveToCustomerFTUX, this);
        GameEvents.Register(GameEvent.OnInGameToppingsFTUX, this);
        GameEvents.Register(GameEvent.OnInGameTreatToPrepFTUX, this);
        GameEvents.Register(GameEvent.OnInGameAddIceCreamFTUX, this);
        GameEvents.Register(GameEvent.OnInGameApplianceRevealFTUX, this);
        GameEvents.Register(GameEvent.OnInGameHighLight, this);
        GameEvents.Register(GameEvent.OnInGameTrashFTUX, this);
        GameEvents.Register(GameEvent.OnInGameCompleteIceCreamFTUX, this);
        GameEvents.Register(GameEvent.OnInGameInactivityFTUX, this);
        GameEvents.Register(GameEvent.OnInGameTreatCreated, this);
        GameEvents.Register(GameEvent.OnInGameCounterItemRevealed, this);

        // These two customer events are not gated by treat type or saved flags, so their lines
        // play on every queued or arriving special customer.
        GameEvents.Register(GameEvent.OnSpecialCustomerQueued, this);
        GameEvents.Register(GameEvent.OnCustomerInSlot, this);
    }

    protected void OnDestroy()
    {
        GameEvents.Unregister(GameEvent.OnInGameGetContainerFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameGetFillingsFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameGetStartMachineFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameGiveToCustomerFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameToppingsFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameTreatToPrepFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameAddIceCreamFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameApplianceRevealFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameHighLight, this);
        GameEvents.Unregister(GameEvent.OnInGameTrashFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameCompleteIceCreamFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameInactivityFTUX, this);
        GameEvents.Unregister(GameEvent.OnInGameTreatCreated, this);
        GameEvents.Unregister(GameEvent.OnInGameCounterItemRevealed, this);

        GameEvents.Unregister(GameEvent.OnSpecialCustomerQueued, this);
        GameEvents.Unregister(GameEvent.OnCustomerInSlot, this);
    }

    private void OnInGameGetContainerFTUX(object sender, params object[] args)
    {
        // Arguments are positional, with the treat type first and the end callback second. A
        // missing treat type is null and matches no branch, so nothing plays and the callback is
        // never called. Regular treats use the cone key here.
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        if (treatType == eTreatType.REGULAR)
        {
            PlayVO(GetVoiceoverResource("FTUX_ICECREAM_02_ADD_CONE"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.SOFT)
        {
            PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_02"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.BANANA_SPLIT)
        {
            PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_02"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.FRO_YO)
        {
            PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_02"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.MILKSHAKE)
        {
            PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_02"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.SMOOTHIE)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_02"), onEnd: onEnd);
        }
		else if ( treatType == eTreatType.SNOW_CONE )
		{
			 PlayVO( GetVoiceoverResource( "FTUX_SNOWCONE_02" ), onEnd: onEnd );
		}
    }

    private void OnInGameGetFillingsFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        // The third argument is the slot being filled and the fourth is the filling state. A
        // missing state defaults to 5, which fails every == 0 check, so regular, soft, banana
        // split and smoothie stay silent without it.
        ApplianceItemSlot itemSlot = args.Length >= 3 ? (ApplianceItemSlot) args[2] : null;
        int fillingState = args.Length >= 4 ? (int) args[3] : 5;
        if (treatType == eTreatType.REGULAR && fillingState == 0)
        {
            PlayVO(GetVoiceoverResource("FTUX_ICECREAM_03_ADD_ICECREAM"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.SOFT && fillingState == 0)
        {
            PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_03"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.BANANA_SPLIT && fillingState == 0)
        {
            PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_03"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.FRO_YO)
        {
            if (itemSlot.AcceptedType == eFoodItemType.YOGURT)
            {
                PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_03"), onEnd: onEnd);
            }
            else
            {
                PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_04"), onEnd: onEnd);
            }
        }
        else if (treatType == eTreatType.MILKSHAKE)
        {
            if (itemSlot.AcceptedType == eFoodItemType.MILK)
            {
                PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_04"), onEnd: onEnd);
            }
            else
            {
                PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_03"), onEnd: onEnd);
            }
        }
        else if (treatType == eTreatType.SMOOTHIE && fillingState == 0)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_03"), onEnd: onEnd);
        }
		else if ( treatType == eTreatType.SNOW_CONE && itemSlot != null )
		{
            // The direct cast throws if the slot's handler is of another type. A null handler
            // gives a null slot, and then nothing plays.
            SnowConeSlotHandler slot = (SnowConeSlotHandler) itemSlot.SlotHandler; 
            if( slot != null )
            {
                // A loaded state below zero plays 03 without the callback, so the caller is not
                // told when that line ends. Any other state plays 04 and passes the callback
                // through.
                if( slot.CurrentLoadedState < 0 )
                {
                    PlayVO(GetVoiceoverResource("FTUX_SNOWCONE_03"), onEnd: null ) ;
                }
                else
                {
                    PlayVO(GetVoiceoverResource("FTUX_SNOWCONE_04"), onEnd: onEnd ) ;
                }
            }
		}
    }

    private void OnInGameGetStartMachineFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        if (treatType == eTreatType.SOFT)
        {
            PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_05"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.BANANA_SPLIT)
        {
            PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_04"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.FRO_YO)
        {
            PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_05"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.MILKSHAKE)
        {
            PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_05"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.SMOOTHIE)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_04"), onEnd: onEnd);
        }
		else if ( treatType == eTreatType.SNOW_CONE )
		{
			 PlayVO(GetVoiceoverResource("FTUX_SNOWCONE_05"), onEnd: onEnd);
		}
    }

    private void OnInGameGiveToCustomerFTUX(object sender, params object[] args)
    {
        // The only argument is the end callback, and the same line plays for every treat.
        Action<VoiceoverResource> onEnd = args.Length >= 1 ? (Action<VoiceoverResource>)args[0] : null;
        PlayVO(GetVoiceoverResource("FTUX_READY_TO_SERVE"), onEnd: onEnd);
    }

    private void OnInGameToppingsFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        // The filling state is read from the fourth argument, and the third is skipped. A missing
        // state gives -1.
        int fillingState = args.Length >= 4 ? (int) args[3] : -1;
        // Every type except soft needs state 0 to play. With any other state nothing plays and the
        // callback is never called.
        if (treatType == eTreatType.REGULAR)
        {
            if (fillingState == 0)
            {
                PlayVO(GetVoiceoverResource("FTUX_ICECREAM_04_ADD_TOPPINGS"), onEnd: onEnd);
            }
        }
        else if (treatType == eTreatType.SOFT)
        {
            // Soft has no toppings line, so the callback fires at once with null and the sequence
            // moves on.
            onEnd?.Invoke(null);
        }
        else if (treatType == eTreatType.BANANA_SPLIT)
        {
            if (fillingState == 0)
            {
                PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_07"), onEnd: onEnd);
            }
        }
        else if (treatType == eTreatType.FRO_YO)
        {
            if (fillingState == 0)
            {
                PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_07"), onEnd: onEnd);
            }
        }
        else if (treatType == eTreatType.MILKSHAKE)
        {
            if (fillingState == 0)
            {
                PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_07"), onEnd: onEnd);
            }
        }
        else if (treatType == eTreatType.SMOOTHIE)
        {
            if (fillingState == 0)
            {
                PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_06"), onEnd: onEnd);
            }
        }
		else if ( treatType == eTreatType.SNOW_CONE )
		{
			if( fillingState == 0 )
			{
				PlayVO( GetVoiceoverResource( "FTUX_SNOWCONE_07" ), onEnd: onEnd );
			}
		}
    }

    private void OnInGameTreatToPrepFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        // Regular treats have no line at this step. Like unknown types, they play nothing and
        // leave the callback uncalled.
        if (treatType == eTreatType.SOFT)
        {
            PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_06"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.BANANA_SPLIT)
        {
            PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_05"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.FRO_YO)
        {
            PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_06"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.MILKSHAKE)
        {
            PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_06"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.SMOOTHIE)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_05"), onEnd: onEnd);
        }
		else if ( treatType == eTreatType.SNOW_CONE )
		{
			 PlayVO(GetVoiceoverResource("FTUX_SNOWCONE_06"), onEnd: onEnd);
		}
    }

    private void OnInGameAddIceCreamFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        // A missing amount defaults to 1, so a line plays only when the caller reports zero or
        // less. Regular reuses the add-ice-cream key from OnInGameGetFillingsFTUX.
        int amount = args.Length >= 3 ? (int) args[2] : 1;
        if (amount <= 0)
        {
            if (treatType == eTreatType.REGULAR)
            {
                PlayVO(GetVoiceoverResource("FTUX_ICECREAM_03_ADD_ICECREAM"), onEnd: onEnd);
            }
            else if (treatType == eTreatType.BANANA_SPLIT)
            {
                PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_06"), onEnd: onEnd);
            }
        }
    }

    private void OnInGameApplianceRevealFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        // Regular, soft and any other unmatched type reach the final else, which calls the
        // callback with null so a waiting sequence is not left hanging.
        if (treatType == eTreatType.BANANA_SPLIT)
        {
            PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_01"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.FRO_YO)
        {
            PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_01"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.MILKSHAKE)
        {
            PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_01"), onEnd: onEnd);
        }
        else if (treatType == eTreatType.SMOOTHIE)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_01"), onEnd: onEnd);
        }
		else if ( treatType == eTreatType.SNOW_CONE )
		{
		     PlayVO(GetVoiceoverResource("FTUX_SNOWCONE_01"), onEnd: onEnd);
		}
        else
        {
            onEnd?.Invoke(null);
        }
    }

    private void OnInGameHighLight(object sender, params object[] args)
    {
        Action<VoiceoverResource> onEnd = args.Length >= 1 ? (Action<VoiceoverResource>) args[0] : null;
        // The line is chosen from the sender's runtime type rather than from arguments. A sender
        // of any other type plays nothing, and the callback is not called.
        if (sender is HighlightRequestState)
        {
            PlayVO(GetVoiceoverResource("FTUX_ICECREAM_01_REQUEST"), onEnd: onEnd);
        }
        else if (sender is HighlightHeartsState)
        {
            PlayVO(GetVoiceoverResource("FTUX_HEARTS_01"), onEnd: onEnd);
        }
        else if (sender is HighlightStarMeterState)
        {
            PlayVO(GetVoiceoverResource("FTUX_HEARTS_02"), onEnd: onEnd);
        }
    }

    private void OnInGameTrashFTUX(object sender, params object[] args)
    {
        // Arguments are ignored and no callback is passed, so nothing waits on this line.
        PlayVO(GetVoiceoverResource("TrashFTUX"), onEnd: null);
    }
    
    private void OnInGameCompleteIceCreamFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        if (treatType == eTreatType.SOFT)
        {
        }
    }

    private void OnInGameInactivityFTUX(object sender, params object[] args)
    {
        eTreatType treatType = args.Length >= 1 ? (eTreatType) args[0] : null;
        // A missing state defaults to 0 and plays nothing. Only state 1 for soft or smoothie plays
        // a hint, and the hint is skipped while another voiceover is playing.
        int state = args.Length >= 2 ? (int) args[1] : 0;
        if (treatType == eTreatType.SOFT && state == 1 && !SingletonComponent<VoiceoverManager>.Instance.IsPlaying)
        {
            PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_HINT"), onEnd: null);
        }
        else if (treatType == eTreatType.SMOOTHIE && state == 1 && !SingletonComponent<VoiceoverManager>.Instance.IsPlaying)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_HINT"), onEnd: null);
        }
    }

    private void OnInGameTreatCreated(object sender, params object[] args)
    {
        TreatContainer container = args.Length >= 1 ? (TreatContainer) args[0] : null;
        if (container != null)
        { 
            // The check passes only for a smoothie whose mixed line is unheard, or a soft treat
            // whose mixed line is unheard. Each flag is checked only against its own treat type.
            if ((!SaveManager.Instance.Load("DIFFERENT_FLAVOUR_FRUIT_SMOOTHIE_VO", false) && container.TreatType == eTreatType.SMOOTHIE) ||
                (!SaveManager.Instance.Load("DIFFERENT_FLAVOUR_SOFT_VO", false) && container.TreatType == eTreatType.SOFT))
            {
                List<eFoodItemId> items = container.FoodItems;
                eFoodItemId item = eFoodItemId.NONE;
                bool foundAllTheSame = false;
                // Only flavour and fruit-slice items count. The first such item is remembered, and
                // foundAllTheSame turns true when a later one equals it. For [A, B] it stays false
                // and the mixed line plays. For [A, A] it becomes true and nothing plays, and [A,
                // B, A] also gives true. A treat with no flavour or fruit items leaves it false.
                for (int i = 0; i < items.Count; i++)
                {
                    if (eFoodItemId.GET_TYPE[items[i]] == eFoodItemType.FLAVOUR ||
                        eFoodItemId.GET_TYPE[items[i]] == eFoodItemType.FRUIT_SLICE)
                    {
                        if (item == items[i])
                        {
                            foundAllTheSame = true;
                        }
                        else if (item == eFoodItemId.NONE)
                        {
                            item = items[i];
                        }
                    }
                }
                if (!foundAllTheSame)
                {
                    // The outer condition admits only soft or smoothie, so the else branch is
                    // always smoothie. Saving the flag before playing keeps each line to one play.
                    if (container.TreatType == eTreatType.SOFT)
                    {
                        SaveManager.Instance.Save("DIFFERENT_FLAVOUR_SOFT_VO", true);
                        PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_MIXED"));
                    }
                    else
                    {
                        SaveManager.Instance.Save("DIFFERENT_FLAVOUR_FRUIT_SMOOTHIE_VO", true);
                        PlayVO(GetVoiceoverResource("FTUX_FRUIT_SMOOTHIE_MIXED"));    
                    }
                }
            }
        }
    }
    
    private void OnInGameCounterItemRevealed(object sender, params object[] args)
    {
        // The machine arrives as a GameObject, and its treat type comes from the first
        // ApplianceContext found on it or its children.
        GameObject machine = args.Length >= 1 ? (GameObject) args[0] : null; 
        Action<VoiceoverResource> onEnd = args.Length >= 2 ? (Action<VoiceoverResource>) args[1] : null;
        // Without a machine or context the id stays NONE. That id, like regular, reaches the final
        // else, which calls the callback with null.
        eTreatType id = eTreatType.NONE;
        if (machine != null)
        {
            ApplianceContext machineContext = machine.GetComponentInChildren<ApplianceContext>();
            if (machineContext != null)
            {
                id = (eTreatType) machineContext.TreatType;
            }
        }
        // These keys match OnInGameApplianceRevealFTUX, except that soft has a reveal line here
        // and none there.
        if (id == eTreatType.SOFT)
        {
            PlayVO(GetVoiceoverResource("FTUX_SOFT_ICECREAM_01"), onEnd: onEnd);
        }
        else if (id == eTreatType.BANANA_SPLIT)
        {
            PlayVO(GetVoiceoverResource("FTUX_BANANA_SPLIT_01"), onEnd: onEnd);
        }
        else if (id == eTreatType.FRO_YO)
        {
            PlayVO(GetVoiceoverResource("FTUX_FROZEN_YOGURT_01"), onEnd: onEnd);
        }
        else if (id == eTreatType.MILKSHAKE)
        {
            PlayVO(GetVoiceoverResource("FTUX_MILKSHAKE_01"), onEnd: onEnd);
        }
        else if (id == eTreatType.SMOOTHIE)
        {
            PlayVO(GetVoiceoverResource("FTUX_FRUIT_smoothie_01"), onEnd: onEnd);        
        }
		else if ( id == eTreatType.SNOW_CONE )
		{
			 PlayVO(GetVoiceoverResource("FTUX_SNOWCONE_01"), onEnd: onEnd);
		}
        else
        {
            onEnd?.Invoke(null);
        }
    }

    private void OnCustomerInSlot(object sender, params object[] args)
    {
        eCustomerId id = args.Length >= 1 ? (eCustomerId) args[0] : null;
        // Strawberry is tested first, so it gets its own line even if it is also in
        // SPECIAL_CUSTOMERS. Any other customer in that set plays the generic arrival line.
        if (id == eCustomerId.SPECIAL_CUSTOMER_STRAWBERRY)
        {
            PlayVO(GetVoiceoverResource("DAILYSPECIAL_STRAWBERRY"));
        }
        else if (eCustomerId.SPECIAL_CUSTOMERS.Contains(id))
        {
            PlayVO(GetVoiceoverResource("DAILYSPECIAL_CUSTOMER_ARRIVES"));
        }
    }

    private void OnSpecialCustomerQueued(object sender, params object[] args)
    {
        // The line plays for every queued special customer, and the caller's callback is passed
        // through.
        Action<VoiceoverResource> onEnd = args.Length >= 1 ? (Action<VoiceoverResource>)args[0] : null;
        PlayVO(GetVoiceoverResource("DAILYSPECIAL_CUSTOMER"), onEnd: onEnd);
    }
}
