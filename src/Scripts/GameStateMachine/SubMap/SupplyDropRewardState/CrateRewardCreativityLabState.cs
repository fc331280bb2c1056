/*
 * Adds a crate's reward count to the creativity lab button's unseen count, then plays one of the
 * lab's sequences. The state finishes when that sequence calls back. On exit it may reshow the
 * node's confirmation button, then destroys the reward context's GameObject.
 */
using UnityEngine;

public class CrateRewardCreativityLabState : SupplyDropRewardState
{
    protected CreativityLabButton m_LabButton; 

	public override void OnBegin ()
    {
        base.OnBegin();
        m_SupplyDropRewardContext.FadeHomeButton(false);
        m_LabButton = m_SupplyDropRewardContext.SubMapManager.CreativityLabButton;
        if (m_LabButton != null)
        {
            m_LabButton.IncrementNumUnseenRewards(m_SupplyDropRewardContext.SupplyDropInfo.RewardContent.Count);
            // The lab seen and showable plays the new-reward sequence. Showable but not yet seen
            // plays the first-time sequence with the voiceover timer stopped. Otherwise the state
            // ends at once.
            if (m_LabButton.LabFtuxSeen && m_LabButton.CanShowLab)
            {
              m_LabButton.NewRewardSequence(OnSequenceDone);
            }
            else if (m_LabButton.CanShowLab)
            {
                m_SupplyDropRewardContext.SubMapManager.StopVOTimer();
                m_LabButton.FtuxSequence(OnSequenceDone);
            }
            else
            {
                m_IsDone = true;
            }
        }
        else
        {
            m_IsDone = true;
        }
    }

    public override void OnEnd()
    {        
        base.OnEnd();

        ConfirmationButton button = m_SupplyDropRewardContext.LevelIcon.ConfirmationButtonAnchor.Button;
        if (button != null)
        {
            // The confirmation button stays hidden while the lab is still in its first-time
            // sequence. With no lab button, it is always shown.
            if (m_LabButton == null || !m_LabButton.InFtux)
            {
                button.Show(false, null);
            }
        }
        else
        {
            Debug.LogError("Confirmation button not on level icon anchor");
        }
        GameObject.Destroy(m_SupplyDropRewardContext.gameObject);
    }

    public override string GetNextStateId()
    {
        return eSupplyDropRewardStateId.ONNODE_STATE;
    }

    protected void OnSequenceDone()
    {
        m_IsDone = true;
    }
}
