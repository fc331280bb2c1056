/*
 * Scroller tile for an appliance. When marked as an upgrade, it locks on the character's upgrade
 * purchase, opens the store in upgrade mode, and also reveals when the upgrade pack was locked.
 */
using UnityEngine;

public class ApplianceScrollDataItem : CreativityLabScrollerDataItem
{
	[SerializeField]
	[Header("Appliance")]
	protected bool 									m_IsUpgraded;

	public bool 			IsUpgraded
	{
		get
		{
			return m_IsUpgraded;
		}
	}

	protected override eLockState   IsItemUnlocked()
	{
		// Unlike the base check, crate rewards are never read, so an appliance is never a gift
		// box. It is locked without the starter, or, as an upgrade, without the upgrade too.
		if ( !GenericFunctions.HasPurchasedStarter( m_AssociatedCharacter ) || ( m_IsUpgraded && !GenericFunctions.HasPurchasedUpgrade( m_AssociatedCharacter ) ) )
		{
			return eLockState.LOCK_ICON;
		}

		return eLockState.AVAILABLE;
	}

	protected override void 		TriggerStore()
	{
		m_StoreLauncher.LaunchStore( m_AssociatedCharacter, m_IsUpgraded );
	}

	protected override bool 		CheckIfWasLocked()
	{
		bool 	result = base.CheckIfWasLocked();

		// The base starter-pack check has already run; an upgrade tile also reports true when any
		// locked pack contains the upgrade pack item name.
		if ( m_IsUpgraded )
		{
			for ( int i = 0; i < CreativityLabContext.LockedPacks.Count; ++i )
			{
				if ( CreativityLabContext.LockedPacks[i].Contains( GenericFunctions.GetUpgradePackItemName( m_AssociatedCharacter ) ) )
				{
					return true;
				}
			}
		}
		
		return result;
	}
}
