/// <summary>
/// Appliance step of the creativity lab, followed by the ice cream state. OnBegin records the
/// appliance selected beforehand. When the scroller hides and the selection differs from that
/// earlier non-NONE choice, the dispensers are reloaded before the base handling.
/// SelectSlottedItems preselects the item whose character matches the selected treat type and whose
/// upgraded flag equals the context's, returning 1. Otherwise it shows the first hint outline only
/// when nothing is selected and defers to the base.
/// </summary>
public class CreativityLabApplianceState : CreativityLabState
{
    private eTreatType m_PreviousAppliance = eTreatType.NONE;

    public override string GetNextStateId()
    {
            return eCreativityLabStateId.ICE_CREAM_STATE;
    }

    public override void OnBegin()
    {
        m_PreviousAppliance = m_CreativityLabContext.SelectedAppliance;

        base.OnBegin();  
    }

    protected override void OnScrollerHidden()
    {
        if (m_PreviousAppliance != eTreatType.NONE && m_PreviousAppliance != m_CreativityLabContext.SelectedAppliance)
        {
            m_CreativityLabContext.ReloadDispensers();
        }

        base.OnScrollerHidden();
    }

    protected override int SelectSlottedItems()
    {
        var applianceSlot = m_CreativityLabContext.SelectedAppliance;

        ApplianceScrollDataItem dataItem = null;
        eCharacterId character = null;
        for (int i = 0; i < m_ScrollerData.Items.Count; i++)
        {
            dataItem = m_ScrollerData.Items[i] as ApplianceScrollDataItem;

            character = eTreatType.GetCharacterForTreatType(applianceSlot);
            if (character != null && dataItem != null && m_ScrollerData.Items[i].CharacterId == character)
            {
                if ((m_CreativityLabContext.ApplianceIsUpgraded && dataItem.IsUpgraded) || (!m_CreativityLabContext.ApplianceIsUpgraded && !dataItem.IsUpgraded))
                {
                    dataItem.ToggleSelection(true);
                    return 1;
                }
            }
        }

        if (m_HintOutlines.Count > 0)
        {
            m_HintOutlines[0].SetActive(applianceSlot == eTreatType.NONE);
        }

        return base.SelectSlottedItems();
    }
}
