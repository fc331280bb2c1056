/*
 * Reveals the monument for the first entry of CurrentMonumentReveal by blocking touches, snapping
 * the camera onto the payoff character's area and shaking it while the progression props update. A
 * completion sound then plays and a 2-second timer starts, ticked from UpdateState. When it
 * expires the camera zooms back to its initial view, and the zoom callback ends the state. Only
 * entry 0 of the list is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainMenuMonumentRevealState : MainMenuState
{
    const float CAMERA_SHAKE_AMPLITUDE = 8.0f;
    const float CAMERA_SHAKE_RECOVERY = 0.3f;
    const float GOD_RAY_REVEAL_TIME = 2.0f;

    [SerializeField]
    protected List<WorldMapEvolutionPropGroup.AreaGroup> m_Locations;

    [SerializeField]
    protected AudioClip m_CompletionSFX;

    protected int m_LevelIndex;

    protected float m_ZoomIn = 300;
    protected float m_ResetTime = 1.0f;

    private Timer m_Timer = new Timer(GOD_RAY_REVEAL_TIME);

    protected override void Awake()
    {
        base.Awake();

        // Subscribed here and removed in OnDestroy so the handler does not outlive the state.
        m_Timer.m_OnDone += OnTimerDone;
        m_Timer.IsHandlingPauseManager = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_Timer.m_OnDone -= OnTimerDone;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        if(m_MainMenuContext.CurrentMonumentReveal.Count <= 0)
        {
            IsDone = true;
        }
        else
        {      
            m_MainMenuContext.MainMenu.StopVOTimer();

            // Trigger numbers count from 1, so trigger 1 maps to level index 0.
            m_LevelIndex = m_MainMenuContext.CurrentMonumentReveal[0].Trigger.TriggerNumber - 1;

            m_MainMenuContext.MainMenu.TouchBlocker.gameObject.SetActive(true);
            m_MainMenuContext.MainMenu.SnapCameraToPosition(FindLoaction());
            m_MainMenuContext.MainMenu.SnapCameraZoom(m_ZoomIn);
            
            RevealMonument();
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();
    
        m_Timer.Update();
    }

    private void RevealMonument()
    {
        // Without a progression group for this character and level, the shake and prop update are
        // skipped, and the sound and timer start at once.
        if (m_MainMenuContext.MainMenu.CheckForProgressionGroup(m_MainMenuContext.MainMenu.CharacterPayOffId, m_LevelIndex))
        {
            StartCameraShake();
            m_MainMenuContext.MainMenu.UpdateProgressionProps(true, m_MainMenuContext.MainMenu.CharacterPayOffId, false, OnRevealDone, m_MainMenuContext.CurrentMonumentReveal[0]);
        }
        else
        {   
            OnRevealDone();
        }
    }

    private void OnRevealDone()
    {
        StopCameraShake();
        AudioManager.Instance.PlaySFX(m_CompletionSFX);
        m_Timer.Start();
    }

    private void OnZoomDone()
    {
        IsDone = true;        
    }

    private Vector3 FindLoaction()
    {
        //Use the area location due to decentralized group anchors.

        for (int i = 0; i < m_Locations.Count; i++)
        {
            if (m_Locations[i].m_CharacterId == m_MainMenuContext.MainMenu.CharacterPayOffId)
            {
                return m_Locations[i].m_GroupAnchor.position;
            }
        }

        // Returned when no area matches the payoff character, so the camera snap receives (1, 1,
        // 1).
        return Vector3.one;
    }

    private void StartCameraShake()
    {
        CameraShake shaker = CameraManager.Instance.MainCamera.GetComponentInChildren<CameraShake>();
        
        if(shaker == null)
        {
            shaker = CameraManager.Instance.MainCamera.gameObject.AddComponent<CameraShake>();
        }

        // With amplitude 8 and recovery 0.3, full trauma decays over about 3.3 s unless
        // OnRevealDone stops it first. Z movement is locked.
        shaker.StartShake(CAMERA_SHAKE_AMPLITUDE, CAMERA_SHAKE_RECOVERY, false, false, true);
    }

    private void StopCameraShake()
    {
        CameraShake shaker = CameraManager.Instance.MainCamera.GetComponentInChildren<CameraShake>();

        // Starting and stopping both fetch the component or add one, so the shake works even on a
        // camera that had none.
        if (shaker == null)
        {
            shaker = CameraManager.Instance.MainCamera.gameObject.AddComponent<CameraShake>();
        }

        shaker.StopShake();
    }

    #region Timer Callbacks
    private void OnTimerDone()
    {
        m_MainMenuContext.MainMenu.ZoomCamera(m_MainMenuContext.MainMenu.InitialCameraZoom, m_MainMenuContext.MainMenu.InitialCameraPosition, m_ResetTime, OnZoomDone);
    }
    #endregion
}
