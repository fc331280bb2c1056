/*
 * Sets up which truck items the player sees as locked or unlocked, then plays a star-burst reveal
 * for newly unlocked ones. Initialize asks child progression components about their lock state,
 * locks those named in the given lists, and collects the rest together with their dispensers and
 * decorations. It also gathers the star-burst objects and hides them. SetupItemReveal needs both
 * of those lists, so Initialize must run first. It marks supply drops revealed, locks the matching
 * items again and queues them, along with every treat type not yet revealed.
 * StartItemRevealSequence then reveals the queue one item at a time and calls its callback once
 * nothing more can be revealed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// This class tracks the items that the character has been treated to, and which
/// items have been unlocked. Items that are unlocked are meant to be displayed
/// in the kitchen so that the player is aware where the items are located.
/// The class uses the initial layout to set up the truck, then removes items
/// that aren't to be presented in this session.
/// </summary>
public class TruckLayoutProgression
	: MonoBehaviour
{
    #region Properties
    public List<Dispenser> AvailableFoodItemDispensers
    {
        get
        {
            return m_AvailableFoodItemDispensers;
        }
    }

    public Dictionary<eTreatType, Dispenser> AvailableContainerDispensers
    {
        get
        {
            return m_AvailableContainerDispensers;
        }
    }

    /// <summary>
    /// Builds a new list on every read: food item dispensers first, then container dispensers in
    /// the dictionary's enumeration order.
    /// </summary>
    public List<Dispenser> AllAvailableDispensers
    {
        get
        {
            List<Dispenser> allDispensers = new List<Dispenser>();
            allDispensers.AddRange( m_AvailableFoodItemDispensers );
            allDispensers.AddRange( m_AvailableContainerDispensers.Values );
            return allDispensers;
        }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Held until the reveal chain ends; it is set to null right after it is invoked, so it fires
    /// once per StartItemRevealSequence call.
    /// </summary>
    private Action m_OnRevealSequenceDone;

    private List<TruckItemProgression> m_AvailableProgressionItems = new List<TruckItemProgression>();

    private Dictionary<eTreatType, Dispenser> m_AvailableContainerDispensers = new Dictionary<eTreatType, Dispenser>();

    private List<Dispenser> m_AvailableFoodItemDispensers = new List<Dispenser>();

    private List<Decoration> m_AvailableDecorations = new List<Decoration>();

    /// <summary>
    /// Pool of star-burst objects that are free to use; a burst moves to m_RevealsInUse while it
    /// plays and comes back in ReleaseRevealObject.
    /// </summary>
    private List<PayoffStarBurstSequence> m_AvailableItemReveals = new List<PayoffStarBurstSequence>();

    private List<PayoffStarBurstSequence> m_RevealsInUse = new List<PayoffStarBurstSequence>();

    /// <summary>
    /// Queue of items waiting for a reveal, always taken from index 0.
    /// </summary>
    private List<TruckItemProgression> m_ItemsToReveal = new List<TruckItemProgression>();
    #endregion

    /// <summary>
    /// Added to each item's WorldRevealPosition, so the burst sits 5 units further along world z
    /// than the item.
    /// </summary>
    private static readonly Vector3 REVEAL_OFFSET = new Vector3(0.0f, 0.0f, 5.0f);

    /// <summary>
    /// Finds truck progression items and sets them up to either be show as locked or unlocked
    /// depending on the lock state given
    /// </summary>
    public void Initialize( List<eFoodItemId> lockedItems, List<eDecorationId> lockedDecorations, List<string> otherLockedItems )
    {
        m_AvailableProgressionItems.Clear();
        m_AvailableFoodItemDispensers.Clear();
        m_AvailableDecorations.Clear();

		// Each filter appends to m_AvailableProgressionItems. m_AvailableContainerDispensers is
		// not cleared here, so entries from an earlier call stay.
		FilterLockedFoodItems( lockedItems );
		FilterLockedDecorations( lockedDecorations );
		FilterLockedTreatTypes( otherLockedItems );

        // Passing true includes inactive children, so bursts hidden by an earlier Initialize are
        // found again.
        m_AvailableItemReveals = new List<PayoffStarBurstSequence>( GetComponentsInChildren<PayoffStarBurstSequence>( true ) );
        foreach( PayoffStarBurstSequence itemReveal in m_AvailableItemReveals )
        {
            if( itemReveal != null )
            {
                itemReveal.gameObject.SetActive( false );
            }
        }
    }

    public void SetupItemReveal( List<SupplyDropRewardInfo> newSupplyDrops )
    {
        List<string> rewardItemIds = new List<string>();

        foreach( SupplyDropRewardInfo rewardInfo in newSupplyDrops )
        {
            // Every drop is flagged before AchievementManager is told, so the notification sees
            // all of them as revealed.
            rewardInfo.HasBeenRevealed = true;

            foreach( string rewardContent in rewardInfo.RewardContent )
            {
                rewardItemIds.Add( rewardContent.AssetNameToEnum() );
            }
        }

        AchievementManager.Instance.OnRewardInfoUpdated();

        // With no burst objects, nothing is queued and treat types keep their current
        // IsTreatTypeRevealed value.
        if( m_AvailableItemReveals.Count > 0 )
        {
            // Loop through all the food items to check for new unlocked items
            foreach( string newId in rewardItemIds )
            {
                // Items that have a TreatContainer child are left out here; treat types are queued
                // by the pass below instead. Matches are locked now so the later reveal can unlock
                // them on screen.
                List<TruckItemProgression> newRevealItems = m_AvailableProgressionItems.FindAll(
                    x => { return ( x.ItemId.CompareTo( newId ) == 0 && x.GetComponentInChildren<TreatContainer>() == null ); } );
                for( int i = 0; i < newRevealItems.Count; i++ )
                {
                    if( newRevealItems[ i ] != null )
                    {
                        newRevealItems[ i ].LockItem();
                        m_ItemsToReveal.Add( newRevealItems[ i ] );
                    }
                    else
                    {
                        Debug.LogWarning( "Could not find truck item " + newId + " in available list." );

                    }
                }
            }

            // Loop through all the treat types to check for new unlocked items
            List<TreatTypeProgression> treatsProgression = new List<TreatTypeProgression>( GetComponentsInChildren<TreatTypeProgression>( true ) );
            for( int i = 0; i < treatsProgression.Count; i++ )
            {
                if( !treatsProgression[ i ].IsTreatTypeRevealed )
                {
                    treatsProgression[ i ].LockItem();
                    m_ItemsToReveal.Add( treatsProgression[ i ] );
                }
            }

            // Unlock all the items after the locked flavours are updated
            for( int i = 0; i < treatsProgression.Count; i++ )
            {
                if( !treatsProgression[ i ].IsTreatTypeRevealed )
                {
                    treatsProgression[ i ].IsTreatTypeRevealed = true;
                }
            }
        }
    }

    public void StartItemRevealSequence( Action onRevealDone )
    {
        m_OnRevealSequenceDone = onRevealDone;

        if( m_ItemsToReveal.Count > 0 )
        {
            // Only the first reveal starts here; each later one starts when the previous burst
            // releases itself.
            RevealNextItem( 0.0f );
        }
        else if( m_OnRevealSequenceDone != null )
        {
            m_OnRevealSequenceDone();
            m_OnRevealSequenceDone = null;
        }
    }

	/// <summary>
	/// Uses a manual index because RemoveAt shifts the list. Example: items [A,B,C] with locked
	/// [B]: A is kept and i becomes 1; B is locked and removed, so the list is [A,C] and i stays 1;
	/// C is kept. Remove also takes the matched id out of the caller's list, one occurrence at a
	/// time, so an id listed twice can lock two items with that id.
	/// </summary>
	private void FilterLockedFoodItems( List<eFoodItemId> lockedItemIds )
	{
		List<FoodItemProgression> foodItemProgression = new List<FoodItemProgression>( GetComponentsInChildren<FoodItemProgression>( true ) );

		int i = 0;
		while( i < foodItemProgression.Count )
		{
			if( lockedItemIds.Remove( foodItemProgression[ i ].FoodItemId ) )
			{
				foodItemProgression[i].LockItem();
				foodItemProgression.RemoveAt( i );
			}
			else
			{
                m_AvailableProgressionItems.Add( foodItemProgression[i] );
                if( foodItemProgression[i].Dispenser == null )
                {
                    // The item still counts as available, but no dispenser is added for it.
                    Debug.LogError( "Missing dispenser :" + foodItemProgression[i].name);
                }
                else
                {
                    m_AvailableFoodItemDispensers.Add( foodItemProgression[i].Dispenser );
                }
				i++;
			}
		}
	}

	private void FilterLockedDecorations( List<eDecorationId> lockedItemIds )
	{
		List<DecorationProgression> decorationProgression = new List<DecorationProgression>( GetComponentsInChildren<DecorationProgression>( true ) );

		int i = 0;
		while( i < decorationProgression.Count )
		{
			if( lockedItemIds.Remove( decorationProgression[ i ].DecorationId ) )
			{
				decorationProgression[i].LockItem();
				decorationProgression.RemoveAt( i );
			}
			else
			{
                m_AvailableProgressionItems.Add( decorationProgression[i] );
                m_AvailableDecorations.Add(decorationProgression[i].Decoration);
				i++;
			}
		}
	}

	/// <summary>
	/// Uses Contains, unlike the other filters, so the caller's list is left unchanged and one name
	/// locks every treat type with that name.
	/// </summary>
	private void FilterLockedTreatTypes( List<string> otherLockedItems )
	{
		List<TreatTypeProgression> treatTypeProgression = new List<TreatTypeProgression>( GetComponentsInChildren<TreatTypeProgression>( true ) );

		int i = 0;
		while( i < treatTypeProgression.Count )
		{
			if( otherLockedItems.Contains( treatTypeProgression[ i ].TreatTypeName ) )
			{
				treatTypeProgression[ i ].LockItem();
				treatTypeProgression.RemoveAt( i );
			}
			else
            {
                m_AvailableProgressionItems.Add( treatTypeProgression[i] );
                if( treatTypeProgression[i].ContainerDispenser == null )
                {
                    Debug.LogError( "Missing dispenser :" + treatTypeProgression[i].name );
                }
                else if( !m_AvailableContainerDispensers.ContainsKey( treatTypeProgression[i].TreatType ) )
                {
                    m_AvailableContainerDispensers.Add( treatTypeProgression[i].TreatType, treatTypeProgression[i].ContainerDispenser );
                }
                i++;
			}
		}
	}

	#region Item Reveal
    /// <summary>
    /// Pairs the first queued item with the first free burst. If either list is empty, the chain
    /// ends and the callback fires, even if items remain queued. Because only ReleaseRevealObject
    /// calls this again, reveals play one after another.
    /// </summary>
    private void RevealNextItem( float delay )
    {
        if( m_ItemsToReveal.Count > 0 && m_AvailableItemReveals.Count > 0 )
        {
            m_AvailableItemReveals[ 0 ].transform.position = (m_ItemsToReveal[ 0 ].WorldRevealPosition + REVEAL_OFFSET);

            this.StartStoppableCoroutine( RevealWithDelay( delay, m_ItemsToReveal[ 0 ], m_AvailableItemReveals[ 0 ] ) );

            m_RevealsInUse.Add( m_AvailableItemReveals[ 0 ] );
            m_AvailableItemReveals.RemoveAt( 0 );
            m_ItemsToReveal.RemoveAt( 0 );
        }
        else if( m_OnRevealSequenceDone != null )
        {
            m_OnRevealSequenceDone();
            m_OnRevealSequenceDone = null;
        }
    }

    /// <summary>
    /// Passed to each burst's StartSequence as its completion callback. The burst is pooled and
    /// hidden only if it was in use, and the chain always moves on to the next item.
    /// </summary>
    private void ReleaseRevealObject( PayoffStarBurstSequence revealObject )
    {
        if( revealObject != null && m_RevealsInUse.Remove( revealObject ) )
        {
            m_AvailableItemReveals.Add( revealObject );
            revealObject.gameObject.SetActive( false );
        }

        RevealNextItem( 0.0f );
    }

    private IEnumerator RevealWithDelay( float delay, TruckItemProgression itemToReveal, PayoffStarBurstSequence revealSequence )
    {
        if( delay > 0.0f )
        {
            yield return new WaitForSeconds( delay );
        }

        // The item is unlocked only after the optional wait, just before its burst is shown over
        // it.
        itemToReveal.UnlockItem();

        AudioManager.Instance.PlaySFX( "SSCICI_IG_NewTruckItem" );

        // Show the star burst and start the sequence
        revealSequence.gameObject.SetActive( true );

        revealSequence.StartSequence( ReleaseRevealObject, null, itemToReveal.gameObject );
    }
    #endregion
}
