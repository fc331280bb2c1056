/*
 * Animates, one chest at a time, a supply drop for each entry in the context's CurrentSupplyDrop
 * list whose character has a matching menu node. Each chest runs a chain of callbacks. The
 * letterbox enters, the plane flies to the midpoint of its path, the chest drops by parachute to
 * the node's reward anchor while the plane flies out, then the chest bounces, shrinks into the
 * anchor and the node's chest bubble appears. m_CurrentIndex, m_Location and m_Target tie these
 * steps to the current drop. iTween finds its completion callbacks by method name on this
 * GameObject, so those methods must keep their names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TelraTia.CyteTec;

public class MainMenuChestFlyOverState : MainMenuState
{
    /// <summary>
    /// Local offset that places the parachute 30 units above the chest it is parented to.
    /// </summary>
    private readonly static Vector3 PARACHUTE_OFFSET = new Vector3(0, 30, 1);
    private readonly static Vector3 DROP_START_SCALE = new Vector3(1.25f, 1.25f, 1);
    private readonly static Vector3 DROP_END_SCALE = new Vector3(0.7f, 0.7f, 1);
    private readonly static Vector3 BOUNCE_HEIGHT = new Vector3(0, 50, 0);
    private readonly static Vector3 DISAPEAR_OFFSET = new Vector3(0, 30, 0);

    //Paths
    const string CHEST_RAMP_PATH = "Textures/SubMap/RewardRamps/{0}";
    const string RAMP_TEXTURE_PROPERTY = "_RampTex";

    protected const string PLANE_ANIMATION_PATH = "Animations/Flyover/PlaneAnimation/Prefab/PlaneAnimation";
    protected const float FLY_SPEED = 500;
    protected const float FLY_PATH_DROP_RATIO = 0.5f;

    protected const string PARACHUTE_ANIMATION_PATH = "Animations/Flyover/CrateDrop/Prefab/CrateDrop";
    protected const string REWARD_PREFAB_PATH = "Prefabs/Payoffs/MainMenuReward_Chest";
    
    
    //Transition Times
    const float SCALE_IN_TIME = 0.5f;
    const float SCALE_DOWN_TIME = 1.25f;    
    const float DROP_TIME = 1.75f;
    const float BOUNCE_TIME = 0.5f;
    const float DISAPEAR_TIME = 0.5f;

    [SerializeField]
    [Header("LetterBox")]
    protected LetterBox m_LetterBox;

    [Header("Animations")]
    [SerializeField]
    protected Transform m_PlaneStartAnchor;
    [SerializeField]
    protected Transform m_PlaneEndAnchor;    

    [Header("Locations")]
    [SerializeField]
    protected List<MainMenuNode> m_MenuNodes;

    protected PelviMex m_PlaneAnimator;
    protected PelviMex m_ParachuteAnimator;

    protected MainMenuNode m_Location;
    protected Transform m_Target;

    protected GameObject m_DroppedReward;

    /// <summary>
    /// Index into CurrentSupplyDrop of the drop being animated; every step reads the drop's
    /// character through it.
    /// </summary>
    protected int m_CurrentIndex;

    #region Overrides

    public override void OnBegin()
    {
        base.OnBegin();

        if(m_MainMenuContext.CurrentSupplyDrop.Count <= 0)
        {
            m_IsDone = true;
        }
        else
        {      
            NextChest();
        }
    }
    #endregion
    
    protected void NextChest()
    {
        // Drops whose character has no node are skipped by recursing here. A list with no matching
        // node therefore hides the letterbox and ends the state without any animation.
        if (TriggerSupplyDrop())
        {      
            FlyOverSequence();   
        }
        else
        {
            m_CurrentIndex++;
            if (m_CurrentIndex >= m_MainMenuContext.CurrentSupplyDrop.Count)
            {
                if (m_LetterBox != null)
                {
                    m_LetterBox.Hide();
                }
                IsDone = true;
            }
            else
            { 
                NextChest();
            }
        }
    }
    
    protected bool TriggerSupplyDrop()
    {
        // Linear search where the first node with the drop's character wins; its level icon's
        // reward anchor becomes the landing point.
        if(m_CurrentIndex < m_MainMenuContext.CurrentSupplyDrop.Count)
        {
            eCharacterId character = m_MainMenuContext.CurrentSupplyDrop[m_CurrentIndex].Character;
            for(int i = 0; i < m_MenuNodes.Count; i++)
            {
                if(m_MenuNodes[i].CharacterID == character)
                {
                    m_Location = m_MenuNodes[i];
                    m_Target = m_MenuNodes[i].MainMenuLevelIcon.RewardAnchor;
                    return true;
                }
            }
        }

        return false;
    }

    protected void FlyOverSequence()
    {       
        // Each further chest calls this again and re-runs the letterbox entry, because Show snaps
        // the bars out before animating them in.
        m_MainMenuContext.DisplayUI(false, false);
                
        if (m_LetterBox != null)
        {          
            // Set before Show because LetterBox clears the callback each time it fires.
            m_LetterBox.PanelAnimationDone = OnLetterBoxAnimation;
            m_LetterBox.Show();
        }
        else
        {
            FlyIn();
        }
    }

    protected void OnLetterBoxAnimation(bool isHidden)
    {      
        // Only a finished entry starts the plane; a completed hide is ignored.
        if(!isHidden)
        {      
            FlyIn();
        }
    }
    
    protected void FlyIn()
    {        
        LoadPlaneAnimation();
        
        // Calc start and end position of plane
        Vector3 BaseCameraPos = CameraManager.Instance.MainCamera.transform.position;
        // Z is dropped so only the camera's XY shifts the path, and the anchor positions are added
        // as offsets. With the camera at (100, 50) and anchors at (-600, 0) and (600, 0), the
        // plane enters at (-500, 50) and stops at the midpoint (100, 50). At speed 500 that takes
        // 1.2 s.
        BaseCameraPos.z = 0;
        Vector3 posDif = m_PlaneEndAnchor.position - m_PlaneStartAnchor.position;

        Vector3 flyInEnterPos = BaseCameraPos + m_PlaneStartAnchor.position;
        Vector3 flyInEndPos = BaseCameraPos + m_PlaneStartAnchor.position + posDif * FLY_PATH_DROP_RATIO;

        m_PlaneAnimator.transform.position = flyInEnterPos;
        
        // Fly In
        Hashtable param = new Hashtable();
        param.Add("position", flyInEndPos);
        param.Add("speed", FLY_SPEED);
        param.Add("easetype", iTween.EaseType.linear);
        param.Add("oncomplete", "OnFlownIn");
        param.Add("oncompletetarget", gameObject);
        // Movement uses speed rather than time, so the flight lasts longer as the anchors move
        // further apart.
        iTween.MoveTo(m_PlaneAnimator.gameObject, param);
    }
    
    protected void OnFlownIn()
    {       
        // The drop and the fly-out start together, and the chest's tweens run independently of the
        // plane's.
        DropReward();
        FlyOut();
    }

    protected void DropReward()
    {        
        LoadParachuteAnimation();
        LoadChest();        
        
        // Parenting the parachute to the chest makes it follow the drop until OnDropped destroys
        // it.
        m_ParachuteAnimator.transform.parent = m_DroppedReward.transform;
        m_ParachuteAnimator.transform.localPosition = PARACHUTE_OFFSET;
           
        Vector3 BaseCameraPos = CameraManager.Instance.MainCamera.transform.position;
        BaseCameraPos.z = 0;
        
        Vector3 posDif = m_PlaneEndAnchor.position - m_PlaneStartAnchor.position;

        Vector3 dropEnterPos = BaseCameraPos + m_PlaneStartAnchor.position + posDif * FLY_PATH_DROP_RATIO;
        // Landing point is the reward anchor shifted one unit lower on Z.
        Vector3 dropEndPos = m_Target.position + new Vector3(0, 0, -1);        
        
        m_DroppedReward.transform.position = dropEnterPos;

        Hashtable dropParam = new Hashtable();
        dropParam.Add("position", dropEndPos);
        dropParam.Add("time", DROP_TIME);
        dropParam.Add("easetype", iTween.EaseType.linear);
        dropParam.Add("oncomplete", "OnDropped");
        dropParam.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_DroppedReward, dropParam);

        // Scale starts at zero and runs two tweens back to back: up to 1.25 in 0.5 s, then from
        // OnScaledIn down to 0.7 in 1.25 s. Together they last the 1.75 s of the drop.
        m_DroppedReward.transform.localScale = Vector3.zero;
        Hashtable scaleParam = new Hashtable();
        scaleParam.Add("scale", DROP_START_SCALE);
        scaleParam.Add("time", SCALE_IN_TIME);
        scaleParam.Add("easetype", iTween.EaseType.linear);
        scaleParam.Add("oncomplete", "OnScaledIn");
        scaleParam.Add("oncompletetarget", gameObject);
        iTween.ScaleTo(m_DroppedReward, scaleParam);
    }
    
    protected void OnScaledIn()
    {
        Hashtable scaleParam = new Hashtable();
        scaleParam.Add("scale", DROP_END_SCALE);
        scaleParam.Add("time", SCALE_DOWN_TIME);
        scaleParam.Add("easetype", iTween.EaseType.linear);
        iTween.ScaleTo(m_DroppedReward, scaleParam);
    }    

    protected void OnDropped()
    {  
        // A destroyed parachute compares equal to null under Unity's object equality, so
        // LoadParachuteAnimation creates a new one for the next chest.
        Destroy(m_ParachuteAnimator.gameObject);
        RewardBounce();
    }
    
    protected void RewardBounce()
    {       
        Hashtable bounceParam = new Hashtable();
        // Bounce rises 50 units above the landing point with easeOutQuad, slowing toward the top.
        Vector3 bouncePos = m_DroppedReward.transform.position + BOUNCE_HEIGHT;
        
        bounceParam.Add("position", bouncePos);
        bounceParam.Add("time", BOUNCE_TIME);
        bounceParam.Add("easetype", iTween.EaseType.easeOutQuad);
        bounceParam.Add("oncomplete", "RewardDisapear");
        bounceParam.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_DroppedReward, bounceParam);        
    }
    
    protected void RewardDisapear()
    {
        // Scale and move tweens run together for 0.5 s, but only the scale tween carries the
        // callback. OnSequenceDone fires once the chest reaches zero size, 30 units below the
        // anchor.
        Hashtable disapearScaleParam = new Hashtable();
        disapearScaleParam.Add("scale", Vector3.zero);
        disapearScaleParam.Add("time", DISAPEAR_TIME);
        disapearScaleParam.Add("easetype", iTween.EaseType.easeInCubic);
        disapearScaleParam.Add("oncomplete", "OnSequenceDone");
        disapearScaleParam.Add("oncompletetarget", gameObject);        
        
        iTween.ScaleTo(m_DroppedReward, disapearScaleParam);

        Hashtable disapearPosParam = new Hashtable();
        disapearPosParam.Add("position", m_Target.position - DISAPEAR_OFFSET);
        disapearPosParam.Add("time", DISAPEAR_TIME);
        disapearPosParam.Add("easetype", iTween.EaseType.easeInCubic);
        
        iTween.MoveTo(m_DroppedReward, disapearPosParam);
    }
        
    protected void FlyOut()
    {
        Vector3 BaseCameraPos = CameraManager.Instance.MainCamera.transform.position;
        BaseCameraPos.z = 0;
        Vector3 posDif = m_PlaneEndAnchor.position - m_PlaneStartAnchor.position;
        // Fly-out continues from the same midpoint to the end anchor offset, so the two halves
        // join into one line while the camera is unchanged.
        Vector3 flyOutEnterPos = BaseCameraPos + m_PlaneStartAnchor.position + posDif * FLY_PATH_DROP_RATIO;
        Vector3 flyOutEndPos = BaseCameraPos + m_PlaneStartAnchor.position + posDif;

        m_PlaneAnimator.transform.position = flyOutEnterPos;

        Hashtable param = new Hashtable();
        param.Add("position", flyOutEndPos);
        param.Add("speed", FLY_SPEED);
        param.Add("easetype", iTween.EaseType.linear);
        param.Add("oncomplete", "OnFlyOverDone");
        param.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_PlaneAnimator.gameObject, param);
    }
    
    protected void OnFlyOverDone()
    {
        GameObject.Destroy(m_PlaneAnimator.gameObject);
        // Clearing the field lets LoadPlaneAnimation create a fresh plane for a later fly-in.
        m_PlaneAnimator = null;        
    }
    
    protected void OnSequenceDone()
    {        
        // The bubble is shown for the finished drop before the index moves on.
        m_Location.ChestBubble.Show(m_MainMenuContext.CurrentSupplyDrop[m_CurrentIndex].Character);
        m_CurrentIndex++;
        
        if (m_CurrentIndex >= m_MainMenuContext.CurrentSupplyDrop.Count)
        {            
            if (m_LetterBox != null)
            {
                m_LetterBox.Hide();
            }

            // Saved flag, read with a default of false, decides whether the other characters are
            // revealed before the state ends.
            if (SaveManager.Instance.Load("WorldMapHasBeenRevealed", false))
            {
                m_MainMenuContext.MainMenu.RevealAllOtherCharacters(null, 0.4f, OnCharacterRevealDone);
            }
            else
            {
                OnCharacterRevealDone();
            }
        }
        else
        {   
            NextChest();
        }
    }
    
    protected void OnCharacterRevealDone()
    {      
        IsDone = true;        
    }

    private void LoadPlaneAnimation()
    {
        if (m_PlaneAnimator == null)
        {
            m_PlaneAnimator = Instantiate<PelviMex>(Resources.Load<PelviMex>(PLANE_ANIMATION_PATH));
            if (m_PlaneAnimator == null)
            {
                Debug.LogError("No plane animation found at path.");
                m_IsDone = true;
            }
            else
            {
                // The plane is parented under this state and reused until OnFlyOverDone destroys
                // it.
                m_PlaneAnimator.transform.parent = transform;
            }
        }
    }   
    
    private void LoadParachuteAnimation()
    {
        if (m_ParachuteAnimator == null)
        {
            m_ParachuteAnimator = Instantiate<PelviMex>(Resources.Load<PelviMex>(PARACHUTE_ANIMATION_PATH));
            if (m_ParachuteAnimator == null)
            {
                Debug.LogError("No plane animation found at path.");
                m_IsDone = true;
            }
            else
            {
                m_ParachuteAnimator.transform.parent = transform;
            }
        }
    }
    
    private void LoadChest()
    {
        m_DroppedReward = Instantiate<GameObject>(Resources.Load<GameObject>(REWARD_PREFAB_PATH));
        if (m_DroppedReward != null)
        {      
            // Carefully hack the material of the renderers recursively. 
            List<Renderer> rendererList = new List<Renderer>(m_DroppedReward.GetComponentsInChildren<Renderer>(true)); // Include all disabled children

            for (int i = 0; i < rendererList.Count; i++)
            {
                // Make Material Instance (if it has character id gem ramp property)
                if ((rendererList[i].sharedMaterial.HasProperty(RAMP_TEXTURE_PROPERTY)))
                {
                    Material matInstance = Instantiate<Material>(rendererList[i].sharedMaterial);
                    // Unity names a copy with a "(Clone)" suffix, so for a payoff id Hero,
                    // "Gem(Clone)" becomes "Gem(Hero)".
                    matInstance.name = matInstance.name.Replace("Clone", m_MainMenuContext.MainMenu.CharacterPayOffId);

                    if (matInstance.HasProperty(RAMP_TEXTURE_PROPERTY))
                    {
                        // Ramp path is keyed by the current drop's character, so m_CurrentIndex
                        // must still point at this drop here. If no texture is found, the copy
                        // keeps its original ramp.
                        Texture gemRampTexture = Resources.Load<Texture>(string.Format(CHEST_RAMP_PATH, m_MainMenuContext.CurrentSupplyDrop[m_CurrentIndex].Character));
                        if (gemRampTexture != null)
                        {
                            matInstance.SetTexture(RAMP_TEXTURE_PROPERTY, gemRampTexture);
                        }
                    }

                    // Assigning the per-chest copy changes only this renderer and leaves the
                    // prefab's material untouched.
                    rendererList[i].sharedMaterial = matInstance;
                }
            }   
            
            m_DroppedReward.transform.parent = transform;
        }
    }
}
