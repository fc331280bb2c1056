using UnityEngine;

//state for when the chest assets are on the node...its either still a lock chest, or its an open chest
//which will be fully opened the next time OnBegin is called.
public class ChestRewardOnNodeState : SupplyDropRewardOnNodeState
{
    [SerializeField]
    private GameObject m_ClosedState;

    [SerializeField]
    private GameObject m_OpenedState;

    public override void OnBegin()
    {
        base.OnBegin();
        // An opened chest is reparented to the context's parent before the context object is
        // destroyed, so the opened chest outlives it.
        if(m_SupplyDropRewardContext.SupplyDropInfo.Achievement.IsCompleted)
        {
            m_ClosedState.SetActive(false);
            m_OpenedState.SetActive(true);
            m_OpenedState.transform.parent = m_SupplyDropRewardContext.transform.parent;
            GameObject.Destroy(m_SupplyDropRewardContext.gameObject);
        }
        else
        {
            m_ClosedState.SetActive(true);
            m_OpenedState.SetActive(false);
        }
    }
}
