/*
 * Drives a customer character's visuals. On first setup it loads or finds a PelviMex animator
 * child, then scans the hierarchy for the animation root, treat anchor, face anchor, prop objects
 * and colour-variant renderers. Each full Initialize picks one random colour variant and shows the
 * requested props. Callers then play looping idles and walks (set as the animator's default clip),
 * one-shot reactions, attach a treat to the hand anchor, and move the customer with iTween.
 * Completion callbacks fire once and are cleared. Pause and resume set the animator speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TelraTia.CyteTec;

public class Customer : MonoBehaviour, IPausable
{
    private static readonly Vector3 TREAT_ROTATION = new Vector3(0f, 0f, -43f);
    private static readonly Vector3 TREAT_OFFSET = new Vector3(5.6f, -1.4f, -0.05f);
    private static readonly Vector3 DEFAULT_TREAT_SCALE = new Vector3(0.6f, 0.6f,0.1f);
    /// <summary>
    /// Per-type treat scale overrides; treat types not listed here get DEFAULT_TREAT_SCALE.
    /// </summary>
    private static readonly Dictionary<eTreatType, Vector3> TREAT_SCALE = new Dictionary<eTreatType, Vector3>()
    {
        {eTreatType.REGULAR, new Vector3(0.4f, 0.4f, 0.1f )}
    };

    /// <summary>
    /// Names looked up in the loaded animation asset: clip names for the animator, and name
    /// fragments that FindAnchors and SetRendererLists match against child objects.
    /// </summary>
    private const string IDLE_HAPPY = "IDLE_HAPPY";
    private const string IDLE_NEUTRAL = "IDLE_NEUTRAL";
    private const string IDLE_SAD = "IDLE_SAD";
    private const string WALKING_CONE = "WALKING_CONE";
    private const string WALKING_HAPPY = "WALKING_HAPPY";
    private const string WALKING_SAD = "WALKING_SAD";
    private const string CORRECT_TREAT_ANIMATION = "PAYOFF";
    private const string INCORRECT_TREAT_ANIMATION = "REACTION_NO";
    private const string ANIMATION_ROOT_NAME = "ROOT";
    private const string TREAT_ANCHOR_PREFIX = "Anchor_IceCream";
    private const string TREAT_ANCHOR_SUFFIX = "_child";
    private const string HEAD_ANCHOR_PARENT = "Anchor_Head";
    private const string FACE_ANCHOR_PARENT = "Anchor_Fade";
    private const string NECK_ANCHOR_PARENT = "Anchor_Neck";
    private const string BODY_ANCHOR_PARENT = "Anchor_Body";
    private const string FACE_NULL_ANCHOR = "Face_NULL";
    private const string PROP_IDENTIFIER = "Prop_";
    private const string CHILD_IDENTIFIER = "_child";
    private const string PROP_FORMAT = "Prop_{0}";
    private const string PROP_NO_ACCESSORY = "NoAccessory";
    private const string TOGGLE_IDENTIFIER = "Toggle_";

    [SerializeField]
    protected ResourceAssetLoader.Loader m_Loader;
    protected CustomerData m_CustomerData;

    protected PelviMex m_Animator;
    protected Transform m_AnimationRoot;

    private System.Action<Customer> m_OnCorrectTreatAnimationComplete;
    private System.Action<Customer> m_OnMovementComplete;
    [SerializeField]
    private float m_WalkSpeed = 10f;
    private Transform m_TreatAnchor;
    private Transform m_FaceAnchor;
    private GameObject m_CurrentTreat;

    /// <summary>
    /// Prop objects kept by FindAnchors; SetProps matches them by exact name and TurnOffProps hides
    /// them again.
    /// </summary>
    private List<GameObject> m_Props = new List<GameObject>();
    /// <summary>
    /// Maps a colour id parsed from renderer names of the form Toggle_&lt;id&gt;_... to every
    /// object of that variant.
    /// </summary>
    private Dictionary<string, List<GameObject>> m_ColorSwapRenderers = new Dictionary<string, List<GameObject>>();

    private PausableComponent m_PausableComponent;

    public CustomerData CustomerData
    {
        get
        {
            return m_CustomerData;
        }
    }

    protected void OnDestroy()
    {
        if(m_PausableComponent != null)
        {
            m_PausableComponent.Unregister();
        }
    }

    /// <summary>
    /// The hierarchy scan runs only while m_Animator is null, normally on the first call. Later
    /// calls keep the cached anchors, props and colour lists and only drop any held treat and
    /// pending callbacks. If no animator can be found or loaded, the anchors stay unset and treats
    /// cannot be attached.
    /// </summary>
    public virtual void Initialize(CustomerData customerData, List<string> allUsedProps = null)
    {
        m_CustomerData = customerData;

        if(m_Animator == null)
        {
            m_Animator = GetComponentInChildren<PelviMex>();

            if(m_Animator == null)
            {
                LoadCustomerAnimation();
            }

            if(m_AnimationRoot == null)
            {
                FindRootAnimation();
            }

            if(m_Animator != null)
            {
               
                SetRendererLists();
                

                FindAnchors(allUsedProps);
            }
        }
        
        
        if(m_CurrentTreat != null)
        {
            Destroy(m_CurrentTreat.gameObject);
            m_CurrentTreat = null;
        }

        m_OnMovementComplete = null;
        m_OnCorrectTreatAnimationComplete = null;
        // OnDestroy calls Unregister on the component created here.
        m_PausableComponent = new PausableComponent(this);
    }

    /// <summary>
    /// Hides props from earlier use, runs the shared setup, and then picks a colour and shows the
    /// requested props, both of which need the lists that setup fills. The two-argument call binds
    /// to the virtual overload, because C# prefers the candidate that needs no default argument.
    /// </summary>
    public void Initialize(CustomerData customerData, List<string> props = null, List<string> allUsedProps = null)
    {
        TurnOffProps();


        Initialize(customerData, allUsedProps);

        SwapColor();
        
        if(props != null)
        {
            SetProps(props);
        }

        
    }

    public void ToggleRootTransform(bool toggle)
    {
        if(m_AnimationRoot != null)
        {
            m_AnimationRoot.gameObject.SetActive(toggle);
        }
    }

	/// <summary>
	/// With 1 or 2 hearts the 'no' reaction plays, and the neutral or happy idle is only set as the
	/// default clip rather than started. A count of 3, and any other count including 0, starts the
	/// happy idle at once.
	/// </summary>
	public void UpdateIdleAnimation(int numHearts)
    {
        switch(numHearts)
        {
            case 1:
                PlayWrongTreatAnimation();
                PlayLoopingAnimation(IDLE_NEUTRAL, false);

                break;
            case 2:
                PlayWrongTreatAnimation();
                PlayLoopingAnimation(IDLE_HAPPY, false);
                break;
            case 3:
            default:

                PlayLoopingAnimation(IDLE_HAPPY);
                break;
        }

        
    }
	
	/// <summary>
	/// The animator's clip-ended callback goes to OnCorrectTreatAnimationComplete, which invokes
	/// the stored callback once.
	/// </summary>
	public virtual void PlayCorrectTreatAnimation(Action<Customer> onCorrectTreatAnimationComplete)
    {
        m_OnCorrectTreatAnimationComplete = onCorrectTreatAnimationComplete;

        Hashtable parameters = new Hashtable();

        Action<string> onsComplete = OnCorrectTreatAnimationComplete;
        parameters.Add(PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, onsComplete);

        PlayAnimation(CORRECT_TREAT_ANIMATION, parameters);
    }

    public void PlayWrongTreatAnimation()
    {
        PlayAnimation(INCORRECT_TREAT_ANIMATION);
    }

    /// <summary>
    /// The treat is attached only if a treat anchor was found; otherwise it is destroyed. Its
    /// TreatContainer is disabled and its offset, rotation and per-type scale are set under the
    /// anchor. An unhappy walk plays the sad clip even when a treat was attached, and the cone walk
    /// needs both a treat and the anchor.
    /// </summary>
    public void PlayWalkingAnimation(bool isHappy, GameObject treat = null)
    {
        if(treat != null)
        {
            if(m_TreatAnchor != null)
            {
                m_CurrentTreat = treat;


                TreatContainer container = m_CurrentTreat.GetComponent<TreatContainer>();

                if(container != null)
                {
                    container.enabled = false;
                }

                m_CurrentTreat.SetActive(true);

                m_CurrentTreat.transform.parent = m_TreatAnchor;
                m_CurrentTreat.transform.localPosition = TREAT_OFFSET;
                m_CurrentTreat.transform.localScale = (container != null && TREAT_SCALE.ContainsKey(container.TreatType)) ? TREAT_SCALE[container.TreatType] : DEFAULT_TREAT_SCALE;

                
                m_CurrentTreat.transform.localEulerAngles = TREAT_ROTATION;
            }
            else
            {
                Debug.LogError("Could not find Treat Anchor " + TREAT_ANCHOR_PREFIX + " on customer. Deleting treat");
                Destroy(treat);
            }
        }

        if(!isHappy)
        {
            PlayLoopingAnimation(WALKING_SAD);
        }
        else if(treat != null && m_TreatAnchor != null)
        {
            PlayLoopingAnimation(WALKING_CONE);
        }
        else
        {
            PlayLoopingAnimation(WALKING_HAPPY);
        }
    }

    /// <summary>
    /// iTween calls the completion by method name on this object, and taking the name from the
    /// delegate keeps it in step with OnMoveComplete. With 'speed' set, the duration follows from
    /// the distance: 50 units at the default 10 per second takes 5 seconds.
    /// </summary>
    public void MoveToPosition(Vector3 position, bool isLocal, Action<Customer> onComplete = null)
    {
        m_OnMovementComplete = onComplete;

        Hashtable parameters = new Hashtable();
        parameters.Add("speed", m_WalkSpeed);
        parameters.Add("position", position);
        parameters.Add("easetype", iTween.EaseType.linear);
        parameters.Add("islocal", isLocal);
        Action onsComplete = OnMoveComplete;

        parameters.Add("oncomplete", onsComplete.Method.Name);
        parameters.Add("oncompletetarget", this.gameObject);

        iTween.MoveTo(this.gameObject, parameters);
    }
    public void OnPause()
    {
        if(m_Animator != null)
        {
            m_Animator.Speed = 0f;
        }
    }

    public void OnResume()
    {
        if (m_Animator != null)
        {
            m_Animator.Speed = 1f;
        }
    }

    public void PlaySadAnimation()
    {
        PlayLoopingAnimation(IDLE_SAD);
    }

    public Transform GetFaceAnchor()
    {
        return m_FaceAnchor;
    }

    /// <summary>
    /// An attached treat is a child of this anchor, so it moves with it.
    /// </summary>
    public void ChangeTreatAnchorLocalPosition(Vector3 pos)
    {
        if(m_TreatAnchor != null)
        {
            m_TreatAnchor.localPosition = pos;
        }
    }
    /// <summary>
    /// Only the first entry of the loader's asset list is used. If the loaded object has no
    /// PelviMex it is destroyed and m_Animator stays null, which skips the anchor and colour scans
    /// in Initialize.
    /// </summary>
    protected virtual void LoadCustomerAnimation()
    {
        if(m_Loader.m_AssetPathList.Count > 0)
        {
            string assetName = m_Loader.m_AssetPathList[0].key;

            GameObject animatorObject = m_Loader.LoadAndAssignAssetAsChildren(assetName, this.transform);

            if(animatorObject != null)
            {
                m_Animator = animatorObject.GetComponent<PelviMex>();

                if(m_Animator == null)
                {
                    Debug.LogError("Could not find PelviMex component on GameObject " + animatorObject.name + ", deleting.");
                    Destroy(animatorObject);
                }
            }
        }
    }

    private void FindRootAnimation()
    {
        if(m_Animator != null)
        {
            List<Transform> roots = new List<Transform>();

            GenericFunctions.FindChildByName(m_Animator.transform, ref roots, ANIMATION_ROOT_NAME);

            if(roots.Count > 0)
            {
                m_AnimationRoot = roots[0];
            }
        }
    }

    protected void PlayLoopingAnimation(string animationName, bool playImmediately = true)
    {
        if(m_Animator != null)
        {
            // Returning early keeps a running loop from restarting on repeated calls.
            if(m_Animator.IsPlaying(animationName))
            {
                return;
            }
            
            m_Animator.PlayAutomatically = true;

            // The clip becomes the animator's only default clip; an unknown name leaves the
            // defaults and playback unchanged.
            AnimationClip[] defaultAnimations = new AnimationClip[1];
            defaultAnimations[0] = m_Animator.GetAnimationClip(animationName);

            if(defaultAnimations[0] != null)
            {
                m_Animator.DefaultAnimations = defaultAnimations;

                if(playImmediately)
                {
                    PlayAnimation(animationName);
                }
            }
        }
    }

    protected void PlayAnimation(string animationName, Hashtable parameters = null)
    {
        if(m_Animator != null)
        {
            if(parameters == null)
            {
                parameters = new Hashtable();
            }

            // Hashtable.Add throws on an existing key, so the caller's parameters must not already
            // hold the crossfade keys. A zero duration makes the switch instant.
            parameters.Add(PelviMex.eAnimationParameters.CROSSFADE, true);
            parameters.Add(PelviMex.eAnimationParameters.CROSSFADE_DURATION, 0f);

            m_Animator.Play(animationName, parameters);
        }
    }

    private void OnMoveComplete()
    {
        if(m_OnMovementComplete != null)
        {
            m_OnMovementComplete(this);
            m_OnMovementComplete = null;
        }
    }

    /// <summary>
    /// Scans every descendant, inactive ones included. The treat anchor is a transform whose name
    /// starts with Anchor_IceCream and ends with _child, and the last match wins. Prop roots hold
    /// Prop_ but not _child in their names: Prop_Hat gives Hat, which is kept and hidden if
    /// allUsedProps is null or lists Hat, and destroyed otherwise. Unity defers Destroy to the end
    /// of the frame, so the array stays usable during the loop.
    /// </summary>
    private void FindAnchors(List<string> allUsedProps)
    {
        Transform[] objects = GetComponentsInChildren<Transform>(true);

        for(int i = 0; i < objects.Length; i++)
        {
            if(objects[i].name.StartsWith(TREAT_ANCHOR_PREFIX) && objects[i].name.EndsWith(TREAT_ANCHOR_SUFFIX))
            {
                m_TreatAnchor = objects[i];
            }
            else if(objects[i].name.Contains(PROP_IDENTIFIER) && !objects[i].name.Contains(CHILD_IDENTIFIER))
            {
                string propName = objects[i].name.Replace(PROP_IDENTIFIER, string.Empty);

                if(allUsedProps == null || allUsedProps.Contains(propName))
                {
                    m_Props.Add(objects[i].gameObject);
                    objects[i].gameObject.SetActive(false);
                }
                else
                {
                    Destroy(objects[i].gameObject);
                }
            }
            else if(objects[i].name.Contains(FACE_NULL_ANCHOR) && objects[i].name.Contains(CHILD_IDENTIFIER))
            {
                m_FaceAnchor = objects[i];
            }
        }
    }

    private void SetRendererLists()
    {
        Renderer[] renderers = m_Animator.GetComponentsInChildren<Renderer>(true);
        string colorSwapId = null;

        for(int i = 0; i < renderers.Length; i++)
        {
            if(renderers[i].name.Contains(TOGGLE_IDENTIFIER))
            {
                // For Toggle_Red_Shirt the id runs from index 7 to the next underscore at index
                // 10, giving Red. The name needs an underscore after the id; otherwise the length
                // is negative and Substring throws.
                colorSwapId = renderers[i].name.Substring(TOGGLE_IDENTIFIER.Length, renderers[i].name.IndexOf('_', TOGGLE_IDENTIFIER.Length) - TOGGLE_IDENTIFIER.Length);

                if(!m_ColorSwapRenderers.ContainsKey(colorSwapId))
                {
                    m_ColorSwapRenderers.Add(colorSwapId, new List<GameObject>());
                }

                m_ColorSwapRenderers[colorSwapId].Add(renderers[i].gameObject);
            }
        }
    }

    private void SwapColor()
    {
        if(m_ColorSwapRenderers.Keys.Count > 0)
        {
            List<string> colorOptions = new List<string>(m_ColorSwapRenderers.Keys);

            // Random.Range with ints excludes the maximum, so with keys Red and Blue it returns 0
            // or 1, choosing each colour evenly. Objects of every other variant are deactivated.
            string newColor = colorOptions[UnityEngine.Random.Range(0, colorOptions.Count)];
            bool isTargetColor = false;

            foreach(string key in m_ColorSwapRenderers.Keys)
            {
                isTargetColor = newColor == key;

                for(int i = 0; i < m_ColorSwapRenderers[key].Count; i++)
                {
                    m_ColorSwapRenderers[key][i].SetActive(isTargetColor);
                }
            }
        }
    }

    /// <summary>
    /// NoAccessory entries are skipped. Other names become Prop_&lt;name&gt;, and every kept prop
    /// with exactly that name is shown. Props that are not listed stay hidden because TurnOffProps
    /// ran first.
    /// </summary>
    private void SetProps(List<string> props)
    {
        bool found = false;
        string propName = string.Empty;

        for(int i = 0; i < props.Count; i++)
        {
            found = false;

            if(props[i] != PROP_NO_ACCESSORY)
            {
                propName = string.Format(PROP_FORMAT, props[i]);

                for(int j = 0; j < m_Props.Count; j++)
                {
                    if(m_Props[j].name == propName)
                    {
                        m_Props[j].SetActive(true);
                        found = true;
                    }
                }

                if(!found)
                {
                    Debug.LogError("Could not find prop " + props[i] + ".");
                }
            }
            
        }
    }

    private void TurnOffProps()
    {
        foreach(GameObject prop in m_Props)
        {
            prop.SetActive(false);
        }
    }

    private void OnCorrectTreatAnimationComplete(string animationName)
    {
        if(m_OnCorrectTreatAnimationComplete != null)
        {
            m_OnCorrectTreatAnimationComplete(this);
            m_OnCorrectTreatAnimationComplete = null;
        }
    }
}
