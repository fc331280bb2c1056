/*
 * Drives one character's node on the world map. GetCharacterObject chooses which of three display
 * objects to show (character model, starter truck or upgraded truck) from the save data's
 * last-played truck, and the other methods act on that choice. A reveal runs as an iTween chain:
 * Reveal scales the object up from zero, OnStartReveal refreshes the level icon when the tween
 * starts, Bounce punch-scales it on completion, and OnRevealed may fade in the lock and then runs
 * the stored callback. Awake and OnDestroy attach and detach the level icon's button handler,
 * which forwards presses to observers as the character id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuNode : Subject
{
    private const float REVEAL_TIME = 0.5f;

    private const float LOCK_REVEAL_DELAY = 0.5f;

    private const float CHARACTER_PUNCH_AMOUNT = 1f;
    private const float CHARACTER_PUNCH_TIME = 0.5f;

    [SerializeField, TypeSafeEnum(typeof(eCharacterId))]
    protected string m_CharacterID;

    [SerializeField]
    protected MainMenuLevelIcon m_MainMenuLevelIcon;

    [SerializeField]
    protected GameObject m_Character;

    [SerializeField]
    protected GameObject m_StarterTruck;

    [SerializeField]
    protected GameObject m_UpgradedTruck;

    [SerializeField]
    protected LockIcon m_Lock;

    [SerializeField]
    protected ChestBubble m_ChestBubble;

    [SerializeField]
    protected ParticleSystem m_Sparkles;

    private Action m_onDone;

    public MainMenuLevelIcon MainMenuLevelIcon { get { return m_MainMenuLevelIcon; } }

    public ChestBubble ChestBubble { get { return m_ChestBubble; } }

    public eCharacterId CharacterID { get { return (eCharacterId)m_CharacterID; } }

    public ParticleSystem Sparkles { get { return m_Sparkles; } }

    public bool IsLocked
    {
        get
        {
            return m_Lock.IsLocked;
        }
    }

    protected void Awake()
    {
        if (m_MainMenuLevelIcon != null)
        {
            // Delegate.Combine appends this handler to any the icon already has instead of
            // replacing them. OnDestroy removes it with Delegate.Remove, which matches by target
            // and method, so a new Action instance still finds it.
            m_MainMenuLevelIcon.ButtonFired = (Action)Delegate.Combine(m_MainMenuLevelIcon.ButtonFired, new Action(MainMenuLevelButtonFired));
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_MainMenuLevelIcon != null)
        {
            m_MainMenuLevelIcon.ButtonFired = (Action)Delegate.Remove(m_MainMenuLevelIcon.ButtonFired, new Action(MainMenuLevelButtonFired));
        }
    }

    public void UpdateProgression(bool disable)
    {
        m_MainMenuLevelIcon.UpdateLevelIcon((eCharacterId)m_CharacterID, disable);
    }

    /// <summary>
    /// All three objects are switched off first, so at most the one that GetCharacterObject picks
    /// ends up active. The lock is then refreshed with no particles and no fade, so it matches the
    /// new active state at once.
    /// </summary>
    public void ShowCharacter(bool show)
    {
        // Make sure the character is properly disable, in the case of upgrade prompt we manually disabled it already
        m_Character.SetActive(false);
        m_UpgradedTruck.SetActive(false);
        m_StarterTruck.SetActive(false);
        GetCharacterObject().SetActive(show);

        UpdateLock(false, false);
    }

    public void ShowStarCount()
    {
        MainMenuLevelIcon.ShowStarCount((eCharacterId)m_CharacterID);
    }

    public GameObject GetCharacterObject()
    {
        // A null last-played truck means no truck has been played yet, so the plain character is
        // shown. BASE selects the starter truck, and any other value falls through to the upgraded
        // truck.
        if (SaveManager.Instance.GetLastPlayedTruck((eCharacterId)m_CharacterID) == null)
        {
            return m_Character;
        }
        else if (SaveManager.Instance.GetLastPlayedTruck((eCharacterId)m_CharacterID) == SubMapTruck.eTruckType.BASE)
        {
            return m_StarterTruck;
        }
        return m_UpgradedTruck;
    }

    public List<Renderer> GetCharacterRenderer()
    {
        GameObject character = GetCharacterObject();
        // The object is activated before its renderers are collected. Passing true to
        // GetComponentsInChildren also returns renderers on inactive children.
        character.SetActive(true);
        List<Renderer> renderers = new List<Renderer>(character.GetComponentsInChildren<Renderer>(true));
        return renderers;
    }

    public void Reveal(float delay = 0f, Action onDone = null)
    {
        // Only one callback is held, so calling Reveal again before the chain finishes replaces
        // the earlier onDone.
        m_onDone = onDone;

        GameObject character = GetCharacterObject();
        character.SetActive(true);
        character.transform.localScale = Vector3.zero;

        Hashtable scaleHash = new Hashtable();
        scaleHash.Add("scale", Vector3.one);
        scaleHash.Add("time", REVEAL_TIME);
        scaleHash.Add("delay", delay);
        // iTween sends these callbacks by method name to gameObject. Renaming OnStartReveal,
        // Bounce or OnRevealed silently breaks the chain.
        scaleHash.Add("onstart", "OnStartReveal");
        scaleHash.Add("onstarttarget", gameObject);
        scaleHash.Add("easetype", iTween.EaseType.easeOutBack);
        scaleHash.Add("oncomplete", "Bounce");
        scaleHash.Add("oncompletetarget", gameObject);

        iTween.ScaleTo(character, scaleHash);
    }

    public void Bounce()
    {
        GameObject character = GetCharacterObject();
        character.SetActive(true);

        Hashtable punchHash = new Hashtable();
        // The punch acts on x and y only. z is 0, so the depth scale is left alone.
        punchHash.Add("amount", new Vector3(CHARACTER_PUNCH_AMOUNT, CHARACTER_PUNCH_AMOUNT, 0f));
        punchHash.Add("time", CHARACTER_PUNCH_TIME);
        punchHash.Add("oncomplete", "OnRevealed");
        punchHash.Add("oncompletetarget", gameObject);
        iTween.PunchScale(character, punchHash);
    }

    public void UpdateLock(bool showParticles = false, bool fade = false)
    {
        // The lock shows while the displayed object is active and either the starter is not
        // purchased or the purchase refresh has not been seen. For example, a bought starter whose
        // refresh is unseen still shows as locked.
        bool isCharacterActiveAndLocked = GetCharacterObject().activeSelf && (!GenericFunctions.HasPurchasedStarter((eCharacterId)m_CharacterID)
                                          || !SaveManager.Instance.GetMainMenuPurchaseRefreshSeen((eCharacterId)m_CharacterID));
        m_Lock.ToggleLock(isCharacterActiveAndLocked, showParticles, fade);

        if (showParticles)
        {
            m_Sparkles.gameObject.SetActive(true);
            m_Sparkles.Play();
        }
    }

    protected virtual void OnRevealed()
    {
        // The lock is faded in only while the starter is unpurchased. The callback is cleared
        // after it runs, so it fires once per Reveal.
        if (!GenericFunctions.HasPurchasedStarter((eCharacterId)m_CharacterID))
        {
            UpdateLock(false, true);
        }

        if (m_onDone != null)
        {
            m_onDone();
            m_onDone = null;
        }
    }

    protected void OnStartReveal()
    {
        // Passing false means the icon state comes from achievement data and is never forced to
        // locked here.
        UpdateProgression(false);
    }

    private void MainMenuLevelButtonFired()
    {
        NotifyObservers(m_CharacterID);
    }
}
