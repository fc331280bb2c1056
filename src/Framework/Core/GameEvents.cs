/*
 * Provides a name-keyed publish/subscribe hub: GameEvent declares the set of events, and
 * GameEvents keeps one multicast OnEvent delegate per event. Register uses reflection to find an
 * instance method on the handler whose name matches the event's ToString() and adds a delegate
 * bound to it to that event's chain; Unregister builds the same delegate again and removes it.
 * Fire invokes the whole chain with the sender and the argument array. All state lives in one
 * static dictionary shared by every caller, so a handler stays referenced, and keeps being called,
 * until it is unregistered.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------
// GameEvent type safe enumeration
//-----------------------------------------------------------------
public class GameEvent : TypeSafeEnum
{
    /// <summary>
    /// Converts a string to a GameEvent through the base class helper, so a string can be passed
    /// wherever a GameEvent is expected.
    /// </summary>
    public static implicit operator GameEvent(string value)
    {
        return CastedImplicitOperator <GameEvent>( value );
    }

    /// <summary>
    /// Each field is a separate instance and serves as a dictionary key in GameEvents.
    /// </summary>
    public static readonly GameEvent OnGameEventExample1 = new GameEvent();

    public static readonly GameEvent OnMainMenuOpened = new GameEvent();
    public static readonly GameEvent OnMainMenuInactivity = new GameEvent();
    public static readonly GameEvent OnMainMenuAreaSelected = new GameEvent();
    public static readonly GameEvent OnMainMenuLocationTapped = new GameEvent();
    public static readonly GameEvent OnMainMenuNewAreasAvailable = new GameEvent();
    public static readonly GameEvent OnMainMenuAreasCompleteNeedStars = new GameEvent();
    
    public static readonly GameEvent OnSubMapOpened = new GameEvent();
    public static readonly GameEvent OnSubMapInactivity = new GameEvent();
    public static readonly GameEvent OnSubMapRewardLanded = new GameEvent();
    public static readonly GameEvent OnSubMapRewardOpened = new GameEvent();
    public static readonly GameEvent OnSubMapFirstCrate = new GameEvent();
    public static readonly GameEvent OnSubMapCrateInactivity = new GameEvent();
    public static readonly GameEvent OnSubMapChestRequirementNotMet = new GameEvent();
    public static readonly GameEvent OnSubMapCreativityLabFTUXButtonShow = new GameEvent();
    public static readonly GameEvent OnSubMapFirstLevelRevealDone = new GameEvent();
    public static readonly GameEvent OnSubMapRevealSequence = new GameEvent();
    public static readonly GameEvent OnSubMapTruckUpgraded = new GameEvent();
    public static readonly GameEvent OnSubMapGarageTappedFarAway = new GameEvent();
    public static readonly GameEvent OnSubMapGarageRevealed = new GameEvent();
    
    public static readonly GameEvent OnInGameGetContainerFTUX = new GameEvent();
    public static readonly GameEvent OnInGameGetFillingsFTUX = new GameEvent();
    public static readonly GameEvent OnInGameGetStartMachineFTUX = new GameEvent();
    public static readonly GameEvent OnInGameTreatToPrepFTUX = new GameEvent();
    public static readonly GameEvent OnInGameToppingsFTUX = new GameEvent();
    public static readonly GameEvent OnInGameGiveToCustomerFTUX = new GameEvent();
    public static readonly GameEvent OnInGameAddIceCreamFTUX = new GameEvent();
    public static readonly GameEvent OnInGameInactivityFTUX = new GameEvent();
    public static readonly GameEvent OnInGameApplianceRevealFTUX = new GameEvent();
    public static readonly GameEvent OnInGameHighLight = new GameEvent();
    public static readonly GameEvent OnInGameTrashFTUX = new GameEvent();
    public static readonly GameEvent OnInGameCompleteIceCreamFTUX = new GameEvent();
    public static readonly GameEvent OnInGameTreatCreated = new GameEvent();
    public static readonly GameEvent OnInGameCounterItemRevealed = new GameEvent();
    public static readonly GameEvent OnSpecialCustomerQueued = new GameEvent();
    public static readonly GameEvent OnCustomerInSlot = new GameEvent();
    public static readonly GameEvent OnInGamePayOff = new GameEvent();

    public static readonly GameEvent OnStoreOpened = new GameEvent();
    
    public static readonly GameEvent OnCreativityLabOpened = new GameEvent();
    public static readonly GameEvent OnCreativityLabScrollerShown = new GameEvent();
    public static readonly GameEvent OnCreativityLabTapLockedItem = new GameEvent();
    public static readonly GameEvent OnCreativityLabCounterFull = new GameEvent();
    public static readonly GameEvent OnTreatMetMinimumRequirements = new GameEvent();
    public static readonly GameEvent OnCreativityLabChainAppears = new GameEvent();
    public static readonly GameEvent OnCreativityLabMapButtonHint = new GameEvent();
    
    public static readonly GameEvent OnStarMenuChestTapped = new GameEvent();
}

public static class GameEvents
{
    /// <summary>
    /// A handler method must match this signature, returning void and taking an object sender and
    /// an object array, or CreateDelegate in GetOnEvent throws.
    /// </summary>
    public delegate void OnEvent( object sender, params object[] args );

    /// <summary>
    /// Maps each event to the combined invocation list of its handlers; a value is null before any
    /// handler binds or after all are removed.
    /// </summary>
    static Dictionary<GameEvent, OnEvent> m_Delegates = new Dictionary<GameEvent, OnEvent>();


    //-----------------------------------------------------------------
    public static void Register( GameEvent gameEvent, object handler )
    {
        if ( handler == null ) return;

        // Add a new GameEvent if it does not exist
        if ( !m_Delegates.ContainsKey( gameEvent ) )
        {
            // Seeding the key with null lets the Combine below treat the first handler like any
            // other, because Delegate.Combine with a null first argument returns the second one.
            m_Delegates.Add( gameEvent, null );
        }

        // Get the onEvent method fromt he handler
        OnEvent onEvent = GetOnEvent( gameEvent, handler );

        // A handler without a matching method gets only the warning from GetOnEvent, and the entry
        // stays unchanged.
        if ( onEvent != null )
        {
            // Combine does not check for duplicates, so registering the same handler twice adds it
            // twice and Fire then calls it twice per event.
            m_Delegates[gameEvent] = ( OnEvent ) Delegate.Combine( m_Delegates[gameEvent], onEvent );
        }
    }

    //-----------------------------------------------------------------
    public static void Unregister( GameEvent gameEvent, object handler )
    {
        if ( handler == null ) return;

        // An event that was never registered has nothing to remove, so return before indexing a
        // missing key.
        if ( !m_Delegates.ContainsKey( gameEvent ) )
        {
            return;
        }

        // Get the onEvent method from the handler
        OnEvent onEvent = GetOnEvent( gameEvent, handler );

        if ( onEvent != null )
        {
            // This works because the newly built delegate equals the registered one when target
            // and method match; Remove drops the last matching entry and returns null once the
            // list is empty, a case that Fire checks for.
            m_Delegates[gameEvent] = ( OnEvent ) Delegate.Remove( m_Delegates[gameEvent], onEvent );
        }
    }

    //-----------------------------------------------------------------
    private static OnEvent GetOnEvent( GameEvent gameEvent, object handler )
    {
        OnEvent onEvent = null;

        if ( handler != null )
        {
            // The method name comes from gameEvent.ToString(); GetMethod throws
            // AmbiguousMatchException if the type declares more than one overload with that name.
            Type baseObjType = handler.GetType();

            // Get the method that correlates with the GameEvent string
            // Must be in the format 'void [GameEvent]( object sender, params object[] args )
            MethodInfo func = baseObjType.GetMethod( gameEvent.ToString(), BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public );

            if ( func != null )
            {
                // CreateDelegate binds by name a second time and throws if the method found does
                // not match the OnEvent signature.
                onEvent = ( OnEvent ) Delegate.CreateDelegate( typeof( OnEvent ), handler, gameEvent.ToString() );
            }
            else
            {
                // A missing or misspelled handler method only logs this warning, and that handler
                // then receives nothing for the event.
                Debug.LogWarning( "Object " + handler + " doesn't handle the game event " + gameEvent.ToString() );
            }
        }

        return onEvent;        
    }

    //-----------------------------------------------------------------
    public static void Fire( GameEvent gameEvent, object sender, params object[] args )
    {
        // Firing an event with no handlers does nothing; the null check covers keys whose handlers
        // were all removed.
        if ( m_Delegates.ContainsKey( gameEvent ) && m_Delegates[gameEvent] != null )
        {
            // Handlers run synchronously in registration order, and an exception in one of them
            // stops the rest of the chain.
            m_Delegates[gameEvent]( sender, args );
        }
    }
}
