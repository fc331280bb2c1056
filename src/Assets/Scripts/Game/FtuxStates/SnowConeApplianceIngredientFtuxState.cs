/// <summary>
/// Snow cone ingredient step that plays its voiceover again whenever the loaded state of the hinted
/// slot's handler changes. OnBegin records the starting value, and UpdateState compares against it
/// each frame. Both pick the slot by taking m_CurrentIndex modulo the slot count, the same way the
/// base hints do.
/// </summary>
public class SnowConeApplianceIngredientFtuxState : ApplianceIngredientFtuxState
{
	protected int m_PreviousLoadedState;

	public override void OnBegin()
	{
		base.OnBegin();
		if (m_TargetSlots.Count == 0)
		{
			return;
		}
		ApplianceItemSlot applianceItemSlot = (ApplianceItemSlot)(object)m_TargetSlots[m_CurrentIndex % m_TargetSlots.Count];
		if (applianceItemSlot != null)
		{
			SnowConeSlotHandler snowConeSlotHandler = (SnowConeSlotHandler)(object)applianceItemSlot.SlotHandler;
			m_PreviousLoadedState = snowConeSlotHandler.CurrentLoadedState;
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (m_TargetSlots.Count > 0)
		{
			ApplianceItemSlot applianceItemSlot = (ApplianceItemSlot)(object)m_TargetSlots[m_CurrentIndex % m_TargetSlots.Count];
			if (applianceItemSlot != null)
			{
				SnowConeSlotHandler snowConeSlotHandler = (SnowConeSlotHandler)(object)applianceItemSlot.SlotHandler;
				if (snowConeSlotHandler.CurrentLoadedState != m_PreviousLoadedState)
				{
					PlayVO();
					m_PreviousLoadedState = snowConeSlotHandler.CurrentLoadedState;
				}
			}
		}
	}
}
