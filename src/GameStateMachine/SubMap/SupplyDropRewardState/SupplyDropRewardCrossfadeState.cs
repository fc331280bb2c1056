/*
 * Drives one timed crossfade between a reward's world-space asset container and its GUI-space
 * animation anchor. SetupZoomIn or SetupZoomOut must run first to record start and end positions
 * and scales. Each update, base UpdateState advances m_CrossfadeRatio before the subclass calls
 * CrossfadeAssetAndAnimation, so both objects are placed from the same ratio.
 */
using UnityEngine;

//class to handle crossfading between assets and animations
public class SupplyDropRewardCrossfadeState : SupplyDropRewardState
{
    [SerializeField]
    protected Transform m_SubmapRewardContainer;

    protected float m_CrossfadeRatio;

    //position offset of the reward item/animation representation from the reward icon on the node
    [SerializeField]
    protected Vector3 m_AnimationOffset = Vector3.zero;

    [SerializeField]
    [Header("Scaling")]
    protected Vector3 m_AssetScaleZoomedOut = Vector3.one;
    [SerializeField]
    protected Vector3 m_AssetScaleZoomedIn = new Vector3(2, 2, 2);

    [SerializeField]
    protected Vector3 m_AnimScaleZoomedOut = new Vector3(0.5f, 0.5f, 0.5f);
    [SerializeField]
    protected Vector3 m_AnimScaleZoomedIn = Vector3.one;

    [SerializeField]
    protected float m_CrossfadeTime = 1;

    protected Vector3 m_InitialAssetPos = Vector3.zero;
    protected Vector3 m_TargetAssetPos = Vector3.zero;

    protected Vector3 m_InitialAssetScale = Vector3.one;
    protected Vector3 m_TargetAssetScale = Vector3.one;

    protected Vector3 m_InitialAnimPos = Vector3.zero;
    protected Vector3 m_TargetAnimPos = Vector3.zero;

    protected Vector3 m_InitialAnimScale = Vector3.one;
    protected Vector3 m_TargetAnimScale = Vector3.one;

    public override void OnBegin()
    {
        base.OnBegin();
        m_CrossfadeRatio = 0;
    }

    public override void UpdateState()
    {
 	     base.UpdateState();
         // The ratio grows by frame time over the crossfade time. For example, with 1 second at 60
         // fps it gains about 0.0167 per frame.
         m_CrossfadeRatio += Time.deltaTime / m_CrossfadeTime;
         // Once the ratio reaches 1 it stays clamped at 1 and passes this check on every later
         // update. OnCrossfadeDone can therefore run many times, so overrides must tolerate repeat
         // calls.
         if(m_CrossfadeRatio >= 1)
         {
             OnCrossfadeDone();
         }
         // Clamping after the check lets an overshoot still count as done while the lerps stop at
         // the target. For example, 0.98 plus 0.05 gives 1.03, which triggers done and is held at
         // 1.
         m_CrossfadeRatio = Mathf.Clamp01(m_CrossfadeRatio);
    }

    protected virtual void OnCrossfadeDone()
    {
        m_IsDone = true;
    }

    protected void SetupZoomIn()
    {
        //assets
        m_InitialAssetPos = m_SupplyDropRewardContext.transform.position + m_AnimationOffset;
        m_TargetAssetPos = CameraManager.Instance.MainCamera.transform.position;
        // Both ends take the container's own z, so only x and y move during the crossfade.
        m_InitialAssetPos.z = m_TargetAssetPos.z = m_SubmapRewardContainer.transform.position.z;
        m_SubmapRewardContainer.transform.position = m_InitialAssetPos;

        m_InitialAssetScale = m_AssetScaleZoomedOut;
        m_TargetAssetScale = m_AssetScaleZoomedIn;

        //animations
        m_InitialAnimPos = CameraManager.Instance.GUICamera.transform.position - (m_TargetAssetPos - m_InitialAssetPos);
        m_TargetAnimPos = CameraManager.Instance.GUICamera.transform.position;
        m_InitialAnimPos.z = m_TargetAnimPos.z = m_SupplyDropRewardContext.RewardContainerAnchor.position.z;
        m_SupplyDropRewardContext.RewardContainerAnchor.position = m_InitialAnimPos;
        m_InitialAnimScale = m_AnimScaleZoomedOut;
        m_TargetAnimScale = m_AnimScaleZoomedIn;
    }

    protected void SetupZoomOut()
    {
        //assets
        m_InitialAssetPos = CameraManager.Instance.MainCamera.transform.position;
        m_TargetAssetPos = m_SupplyDropRewardContext.transform.position + m_AnimationOffset;
        m_InitialAssetPos.z = m_TargetAssetPos.z = m_SubmapRewardContainer.transform.position.z;
        m_SubmapRewardContainer.transform.position = m_InitialAssetPos;
        m_InitialAssetScale = m_AssetScaleZoomedIn;
        m_TargetAssetScale = m_AssetScaleZoomedOut;
        m_SubmapRewardContainer.transform.localScale = m_InitialAssetScale;

        //animations
        m_InitialAnimPos = CameraManager.Instance.GUICamera.transform.position;
        // This mirrors the zoom-in start: the end is offset from the GUI camera by the node's
        // offset from the main camera.
        m_TargetAnimPos = CameraManager.Instance.GUICamera.transform.position + (m_SupplyDropRewardContext.transform.position
            + m_AnimationOffset - CameraManager.Instance.MainCamera.transform.position);
        m_InitialAnimPos.z = m_TargetAnimPos.z = m_SupplyDropRewardContext.RewardContainerAnchor.position.z;
        m_SupplyDropRewardContext.RewardContainerAnchor.position = m_InitialAnimPos;
        m_InitialAnimScale = m_AnimScaleZoomedIn;
        m_TargetAnimScale = m_AnimScaleZoomedOut;
        m_SupplyDropRewardContext.RewardContainerAnchor.localScale = m_InitialAnimScale;
    }

    /// <summary>
    /// fadeRatio only sets the overlay transparency. Motion and scale always use m_CrossfadeRatio,
    /// which is already clamped, so the unclamped lerps stay between the recorded ends.
    /// </summary>
    protected void CrossfadeAssetAndAnimation(float fadeRatio)
    {
        m_SupplyDropRewardContext.UpdateOverlayTransparency(fadeRatio);
        m_SubmapRewardContainer.position = Vector3.LerpUnclamped(m_InitialAssetPos, m_TargetAssetPos, m_CrossfadeRatio);
        m_SubmapRewardContainer.localScale = Vector3.LerpUnclamped(m_InitialAssetScale, m_TargetAssetScale, m_CrossfadeRatio);
        m_SupplyDropRewardContext.RewardContainerAnchor.position = Vector3.LerpUnclamped(m_InitialAnimPos, m_TargetAnimPos, m_CrossfadeRatio);
        m_SupplyDropRewardContext.RewardContainerAnchor.localScale = Vector3.LerpUnclamped(m_InitialAnimScale, m_TargetAnimScale, m_CrossfadeRatio);
    }
}
