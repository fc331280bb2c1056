/*
 * Slides two UI panels in and out as screen-edge bars, moving vertically or sideways according to
 * separate entry and exit transition types. Awake stretches the child renderers to the GUI
 * camera's width and measures the panel size. It also routes the top panel's completion event to a
 * one-shot PanelAnimationDone callback. Show and Hide each set the panels' hidden offsets from the
 * measured size before they animate.
 */
using UnityEngine;

public class LetterBox : MonoBehaviour 
{
    public enum eTransitionType
    {
        SIDE,
        TOP
    }

    [SerializeField]
    protected UIPanel m_TopPanel;

    [SerializeField]
    protected UIPanel m_BotPanel;

    [SerializeField]
    protected eTransitionType m_EntryTransition;

    [SerializeField]
    protected eTransitionType m_ExitTransition;
    
    public eTransitionType EntryTransition
    {
        get
        {
            return m_EntryTransition;
        }
        set
        {
            m_EntryTransition = value;
        }
    }

    public eTransitionType ExitTransition
    {
        get
        {
            return m_ExitTransition;
        }
        set
        {
            m_ExitTransition = value;
        }
    }

    /// <summary>
    /// One-shot listener that only the top panel's completion raises. It is cleared as it fires, so
    /// callers must assign it again before each Show or Hide they want to hear about.
    /// </summary>
    public UIPanel.PanelAnimationCompleteDelegate PanelAnimationDone
    {
        get;
        set;
    }

    const float HIDDEN_OFFSET_FACTOR = 1.25f;
    const float PANEL_WIDTH_BUFFER = 10.0f;

    private Vector2 m_PanelSize = Vector2.zero;

    void Awake()
    {
        if (m_TopPanel != null)
        {   
            m_TopPanel.PanelAnimationComplete = OnPanelAnimationComplete;
        
            // Scaling runs before the bounds are read, so m_PanelSize.x holds the stretched width
            // that the SIDE offsets rely on.
            ScalePanelsToWitdh();

            Renderer topPanelBound = m_TopPanel.GetComponentInChildren<Renderer>();
            if (topPanelBound != null)
            {
                m_PanelSize = topPanelBound.bounds.size;
            }

            m_TopPanel.Initialize();
            m_BotPanel.Initialize();
        }
    }

    public void Show()
    {   
        if (m_TopPanel != null && m_BotPanel != null)
        {
            SetEntryOffset();
            m_TopPanel.Show(true, true);
            m_BotPanel.Show(true, true);
        }
    }

    public void Hide()
    {   
        if (m_TopPanel != null && m_BotPanel != null)
        {
            SetExitOffset();
            m_TopPanel.Hide(true, true);
            m_BotPanel.Hide(true, true);
        }
    }

    #region Helper

    private void ScalePanelsToWitdh()
    {
        //Sync panel lenght to camera width
        float screenWidth = CameraManager.Instance.GUICamera.orthographicSize * 2 * CameraManager.Instance.GUICamera.aspect;
        // Visible width of an orthographic camera is twice orthographicSize times aspect. With
        // size 384 and aspect 16:9 that is about 1365.3, so each renderer gets an X scale of about
        // 1375.3 after the 10-unit buffer.
        Renderer[] rendererList = GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in rendererList)
        {
            renderer.transform.localScale = new Vector3(screenWidth + PANEL_WIDTH_BUFFER, renderer.transform.localScale.y, 1);
        }
    }

    private void SetEntryOffset()
    {
        switch (m_EntryTransition)
        {
            case eTransitionType.TOP:
                // Panels wait 1.25 panel heights past the edge. For example, a 100-unit-tall panel
                // hides at +125 for the top bar and -125 for the bottom bar.
                m_TopPanel.m_HiddenPositionDiff = new Vector3(0, m_PanelSize.y * HIDDEN_OFFSET_FACTOR, 0);
                m_BotPanel.m_HiddenPositionDiff = new Vector3(0, -m_PanelSize.y * HIDDEN_OFFSET_FACTOR, 0);
                break;

            case eTransitionType.SIDE:
                m_TopPanel.m_HiddenPositionDiff = new Vector3(-m_PanelSize.x * HIDDEN_OFFSET_FACTOR, 0, 0);
                m_BotPanel.m_HiddenPositionDiff = new Vector3(m_PanelSize.x * HIDDEN_OFFSET_FACTOR, 0, 0);
                break;
        }

        // Snapping both panels to their new hidden offsets makes the entry start from the chosen
        // edge, wherever the bars were left.
        m_TopPanel.HideImmediate();
        m_BotPanel.HideImmediate();
    }

    private void SetExitOffset()
    {
        switch (m_ExitTransition)
        {
            case eTransitionType.TOP:
                m_TopPanel.m_HiddenPositionDiff = new Vector3(0, m_PanelSize.y * HIDDEN_OFFSET_FACTOR, 0);
                m_BotPanel.m_HiddenPositionDiff = new Vector3(0, -m_PanelSize.y * HIDDEN_OFFSET_FACTOR, 0);
                break;

            case eTransitionType.SIDE:
                // SIDE exit reverses the entry signs, so each bar keeps moving the way it came in
                // and leaves through the opposite edge. There is no snap here because the bars
                // animate out from where they are.
                m_TopPanel.m_HiddenPositionDiff = new Vector3(m_PanelSize.x * HIDDEN_OFFSET_FACTOR, 0, 0);
                m_BotPanel.m_HiddenPositionDiff = new Vector3(-m_PanelSize.x * HIDDEN_OFFSET_FACTOR, 0, 0);
                break;
        }
    }

    private void OnPanelAnimationComplete(bool isHidden)
    {   
        if(PanelAnimationDone != null)
        {
            // The callback is copied and cleared before it is invoked, so a handler that assigns a
            // new callback keeps it.
            UIPanel.PanelAnimationCompleteDelegate callbackHelper = PanelAnimationDone;
            PanelAnimationDone = null;
            callbackHelper(isHidden);
        }
    }
    #endregion
}
