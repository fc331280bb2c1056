using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;
using TelraTia.Voiceovers;

//intermediate state for checking if a supply drop has a requirement to meet.
//open the supply drop is the requirement is met, display a dismiss button and a voiceover
//if the requirement is not met
public class SupplyDropRewardRequirementCheckState : SupplyDropRewardState
{
    public override void OnBegin()
    {
        base.OnBegin();
        if(IsRequirementMet())
        {
            OnRequirementMet();
        }
        else
        {
            OnRequirementMissing();
        }
    }

    public override string GetNextStateId()
    {
        return eSupplyDropRewardStateId.BREAKOPEN_STATE;
    }

    /// <summary>
    /// With no requirement, OnBegin finishes the state at once and it moves to break open.
    /// </summary>
    protected virtual bool IsRequirementMet()
    {
        return true;
    }

    protected virtual void OnRequirementMet()
    {
        m_IsDone = true;
    }

    /// <summary>
    /// Empty hook. The state stays unfinished until a subclass sets m_IsDone.
    /// </summary>
    protected virtual void OnRequirementMissing()
    {
    }
}
