/*
 * An appliance button that copies its enabled state onto a UI button, an optional light renderer
 * and an optional pulsing glow.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIApplianceButton : ApplianceButton
{
    #region Variables

    protected UIButton m_UIButton;

    [Header( "Button Lights" )]
    [SerializeField] protected Renderer m_LightAsset;
    [SerializeField] protected PulseAlpha m_ButtonGlow;

    #endregion // Variables


    #region ApplianceButton Functions

    protected override void OnInitialize()
    {
        // Looked up before the base call, so it is already set if the base calls
        // OnApplianceButtonEnabled, which uses it with no null check.
        m_UIButton = GetComponentInChildren<UIButton>();
        base.OnInitialize();

        if( m_LightAsset != null )
        {
            // The light starts off until the button is enabled.
            m_LightAsset.enabled = false;
        }
        if( m_ButtonGlow != null )
        {
            m_ButtonGlow.Initialize();
        }
    }

    protected override void OnApplianceButtonEnabled()
    {
        base.OnApplianceButtonEnabled();

        // UI functionality
        m_UIButton.SetEnabled( m_IsEnabled );

        // Other
        if( m_LightAsset != null )
        {
            m_LightAsset.enabled = m_IsEnabled;
        }
        if( m_ButtonGlow != null )
        {
            m_ButtonGlow.IsEnabled = m_IsEnabled;
        }
    }

    #endregion // ApplianceButton Functions
}
