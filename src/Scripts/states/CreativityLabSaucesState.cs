/// <summary>
/// Sauce step and the last step before the gallery. For FRO_YO, OnBegin marks the state done
/// without the base begin, so the step is skipped; OnEnd runs the base and then ends the context.
/// SelectSlottedItems preselects scroll items whose mapped food item is among the selected sauces
/// and returns that count. The hint outline for each sauce position shows only while that position
/// holds NONE, and missing or empty scroller data defers to the base.
/// </summary>
public class CreativityLabSaucesState : CreativityLabState
{
    public override void OnBegin()
    {
        if (m_CreativityLabContext.SelectedAppliance == eTreatType.FRO_YO)
        {
            // Skip this state for Fro Yo
            m_IsDone = true;
        }
        else
        {
            base.OnBegin();
        }
    }
    
    public override void OnEnd()
    {
        base.OnEnd();

        // Last State before Gallery, instruct Context to EndContext in order to save session
        m_CreativityLabContext.EndContext();
    }

    protected override int SelectSlottedItems()
    {
        if (m_ScrollerData == null || m_ScrollerData.Items.Count == 0)
        {
            return base.SelectSlottedItems();
        }

        eFoodItemId foodItem = eFoodItemId.NONE;
        int selectedItems = 0;

        for (int i = 0; i < m_ScrollerData.Items.Count; i++)
        {
            foodItem = (eFoodItemId)TelraTia.Extensions.EnumExtensions.AssetNameToEnum(m_ScrollerData.Items[i].ItemId);
            
            if (m_CreativityLabContext.SelectedSauces.Contains(foodItem))
            {
                m_ScrollerData.Items[i].ToggleSelection(true);
                selectedItems++;
            }
        }

        for (int i = 0; i < m_CreativityLabContext.SelectedSauces.Count; i++)
        {
            if (i < m_HintOutlines.Count)
            {
                m_HintOutlines[i].SetActive(m_CreativityLabContext.SelectedSauces[i] == eFoodItemId.NONE);
            }
        }
        
        return selectedItems;
    }
}
