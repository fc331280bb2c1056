/// <summary>
/// Pool of ReminderBubble components whose in-use bubbles can all be hidden together by one call.
/// </summary>
public class ReminderBubblePool : MonoBehaviourPool<ReminderBubble>
{
    public void HideActiveBubbles()
    {
        for (int i = 0; i < m_ItemsInUse.Count; i++)
        {
            m_ItemsInUse[i].Hide();
        }
    }
}
