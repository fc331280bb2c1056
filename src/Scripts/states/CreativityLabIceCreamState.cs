/// <summary>
/// Ice cream step, followed by toppings. SelectSlottedItems maps each scroll item's id to a food
/// item, preselects those among the selected flavours and returns how many it selected. The hint
/// outline for each flavour position shows only while that position holds NONE, for as many
/// positions as there are outlines. Missing or empty scroller data defers to the base.
/// </summary>
public class CreativityLabIceCreamState : CreativityLabState
{
    public override string GetNextStateId()
    {
            return eCreativityLabStateId.TOPPINGS_STATE;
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
            
            if (m_CreativityLabContext.SelectedFlavours.Contains(foodItem))
            {
                m_ScrollerData.Items[i].ToggleSelection(true);
                selectedItems++;
            }
        }

        for (int i = 0; i < m_CreativityLabContext.SelectedFlavours.Count; i++)
        {
            if (i < m_HintOutlines.Count)
            {
                m_HintOutlines[i].SetActive(m_CreativityLabContext.SelectedFlavours[i] == eFoodItemId.NONE);
            }
        }

        return selectedItems;
    }
}
