/*
 * Shows or hides the sub map interface as one unit: a coroutine fades the listed UI elements, the
 * star counter fades to match, and the sub map's more-apps display is shown or hidden with them;
 * the remaining methods pass calls through to the star counter.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;

public class SubMapUIManager : MonoBehaviour 
{
    #region Data Members 

    [Header("Letter Box")]
    [SerializeField]
    private LetterBox m_LetterBox = default(LetterBox);

    [Header("SubMap Manager")]
    [SerializeField]
    private SubMapManager m_SubMap = default(SubMapManager);
    
    [SerializeField]
    private StarCounter m_StarCounter = default(StarCounter);
    

    [Header("UI Elements To Hide")]
    [SerializeField]
    private List<GameObject> m_UIElements = new List<GameObject>();

    #endregion

    #region Properties 

    public LetterBox LetterBox
    {
        get { return m_LetterBox; }
    }

    #endregion

    #region Interface 

    void Awake()
    {
        // Falls back to a LetterBox among the children when none is assigned in the inspector.
        if(m_LetterBox == null)
        {
            m_LetterBox = GetComponentInChildren<LetterBox>();
        }
    }

    public void DisplayUI(bool enableColliders, bool immediate = false, float delay = 0f)
    {
        this.StartStoppableCoroutine( GenericFunctions.DisplayUI(m_UIElements, enableColliders, 0.3f, delay, immediate) );
        
        // enableColliders also serves as the show flag: true fades the stars to alpha 1 and shows
        // more apps, false fades them to 0 and hides them.
        bool isShowing = enableColliders;

        float starAlpha = isShowing ? 1 : 0;
        // With immediate set, the star fade takes 0 seconds instead of the 0.3 used for the UI
        // elements.
        float time = immediate ? 0f : 0.3f;

        if (m_StarCounter != null)
        {
            m_StarCounter.Fade( starAlpha, time, isShowing, delay );
        }

        if(m_SubMap != null)
        {
            if(enableColliders)
            {
                m_SubMap.ShowMoreApps();
            }
            else
            {
                m_SubMap.HideMoreApps();
            }
        }
    }

    /// <summary>
    /// Unlike DisplayUI, these methods require m_StarCounter to be assigned.
    /// </summary>
    public void SetStarCounterScene(GameObject scene)
    {
        m_StarCounter.Scene = scene;
    }

    public void RefreshStarCounter()
    {
        m_StarCounter.RefreshSparkles();
    }

    public void StarCountReveal(System.Action onDone = null)
    {
        m_StarCounter.RevealNewStarCount(onDone);
    }

	
    public void EnableStarCounterButton(bool enable)
    {
        m_StarCounter.EnableButton(enable);
    }

    #endregion
}
