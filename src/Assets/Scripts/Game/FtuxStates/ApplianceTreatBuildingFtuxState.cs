/*
 * Treat-building state for appliance tutorials: adds a cached appliance context and counts an
 * appliance slot as empty only while it reports not filled.
 */
using UnityEngine;

public abstract class ApplianceTreatBuildingFtuxState : TreatBuildingFtuxState
{
	private ApplianceContext m_ApplianceContext;

	protected ApplianceContext ApplianceContext
	{
		get
		{
			// The context is looked up again on each access while the cache is still null.
			if ((UnityEngine.Object)m_ApplianceContext == (UnityEngine.Object)null && base.FtuxContext is ApplianceFtuxContext)
			{
				m_ApplianceContext = (base.FtuxContext as ApplianceFtuxContext).ApplianceContext;
			}
			return m_ApplianceContext;
		}
	}

	protected override bool IsSlotEmpty(FoodItemSlot slot)
	{
		bool result = base.IsSlotEmpty(slot);
		if (slot is ApplianceItemSlot)
		{
			result = !(slot as ApplianceItemSlot).IsSlotFilled();
		}
		return result;
	}
}
