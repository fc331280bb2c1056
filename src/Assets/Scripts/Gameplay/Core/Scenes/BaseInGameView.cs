/*
 * Sets up a gameplay scene from the LevelDefinition passed in the view parameters, or from a
 * default level if none is passed. It seeds Unity's random generator from the character and level,
 * initializes child scene loaders and truck upgrade behaviours, and sorts the character's
 * supply-drop rewards into locked items and newly earned items for the truck layout progression.
 * When the view opens, a circle transition plays. When the transition is done, the touch blocker
 * comes up, new items are revealed, and StartLevel takes the blocker down again. Subclasses
 * override OnCircleTransitionDone and StartLevel to put their own steps in this chain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene loaded in addition to an activity.
/// </summary>

public class BaseInGameView : View
{
    #region Constants

    /// <summary>
    /// OnViewLoaded reads the LevelDefinition from the parameters under this key. InGameView also
    /// uses it to pass the current level on when it changes scene.
    /// </summary>
    public const string PARAM_KEY_LEVEL_DEFINITION = "LevelDefinition";

    #endregion // Constants

    #region Protected Member Variables

    /// <summary>
    /// OnViewLoaded sets this before anything else reads it, so it is never null after loading.
    /// </summary>
    protected LevelDefinition m_CurrentLevel;

    #endregion // Protected Member Variables

    #region Unity Inspector Variables

    #region Touch Blocker
    [SerializeField][Header("Touch Blocker")]
    private TouchBlocker m_Touchblocker;
    #endregion // Touch Blocker

    #region Gameplay Components
    [SerializeField][Header("Gameplay Components")]
    protected Transform m_LayoutAnchor;
    /// <summary>
    /// Looked up at load time under m_LayoutAnchor, or anywhere in the view if the anchor is unset.
    /// It stays null if no such component exists, and the base-class uses check for that.
    /// </summary>
    protected TruckLayoutProgression m_LayoutProgression;
    #endregion // Gameplay Components

    #endregion // Unity Inspector Variables

    #region Member Variables

    /// <summary>
    /// ParseSupplyDropRewards fills these four lists, and OnViewLoaded hands them to
    /// m_LayoutProgression. The other-locked list holds reward contents that parse to neither a
    /// food item nor a decoration.
    /// </summary>
    protected List<string> m_OtherLockedItems = new List<string>();
    protected List<eFoodItemId> m_LockedFoodItems = new List<eFoodItemId>();
    protected List<eDecorationId> m_LockedDecorations = new List<eDecorationId>();
    protected List<SupplyDropRewardInfo> m_NewSupplyDrops = new List<SupplyDropRewardInfo>();

    #endregion // Member Variables

    #region Unity Methods

    protected override void Start()
    {
        base.Start();
    }

    #endregion // Unity Methods

    #region View Methods

    /// <summary>
    /// Raises the level loaded event.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // A missing key or a value of the wrong type falls through to the default level, so the
        // cast below cannot fail.
        if (parameters.ContainsKey(PARAM_KEY_LEVEL_DEFINITION) &&
            parameters[PARAM_KEY_LEVEL_DEFINITION] is LevelDefinition)
        {
            m_CurrentLevel = (LevelDefinition)parameters[PARAM_KEY_LEVEL_DEFINITION];
        }
        else
        {
            m_CurrentLevel = LevelDefinition.CreateLevel(false, false);
            Debug.LogWarning("No parameter passed to initialize current LevelDefinition. Creating a default definition.");
        }

        // This must come after m_CurrentLevel is set, because the seed is derived from it. Random
        // choices made later in the level then repeat for the same character and level.
        SetRandomSeed();

        GameSceneLoader[] sceneLoaders = GetComponentsInChildren<GameSceneLoader>();
        foreach(GameSceneLoader loader in sceneLoaders)
        {
            loader.Initialize(m_CurrentLevel);
        }

        // Reset truck upgrade animations.
        TruckUpgradeBehaviour[] truckUpgradeBehaviours = m_LayoutAnchor.GetComponentsInChildren<TruckUpgradeBehaviour>();
        for (int iBehavior = 0; iBehavior < truckUpgradeBehaviours.Length; ++iBehavior)
        {
            // Each behaviour is told whether this level's truck is upgraded.
            truckUpgradeBehaviours[iBehavior].Initialize(m_CurrentLevel.IsTruckUpgraded);
        }

        // This must run before Initialize below, which receives the lists this call fills.
        ParseSupplyDropRewards();
        m_LayoutProgression = FindAnchoredComponent<TruckLayoutProgression>(m_LayoutAnchor);
        if (m_LayoutProgression != null)
        {
            m_LayoutProgression.Initialize(m_LockedFoodItems, m_LockedDecorations, m_OtherLockedItems);
            m_LayoutProgression.SetupItemReveal(m_NewSupplyDrops);
            // HintManager only learns which dispensers are available when a layout progression was
            // found.
            SingletonComponent<HintManager>.Instance.SetAvailableDispensers(m_LayoutProgression.AllAvailableDispensers);
        }   
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(OnCircleTransitionDone);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        // Destroys the HintManager singleton's whole GameObject. A subclass that still needs
        // HintManager while closing must do that work before calling this base method.
        Destroy(SingletonComponent<HintManager>.Instance.gameObject);
    }

    #endregion // View Methods

    #region Protected Methods for Subclasses

    /// <summary>
    /// The search includes inactive objects and returns the first match or null. A null anchor
    /// widens the search to the whole view.
    /// </summary>
    protected T FindAnchoredComponent<T>(Transform anchor) where T : MonoBehaviour
    {
        if(anchor == null)
        {
            return GetComponentInChildren<T>(true);
        }

        return anchor.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Called by the circle transition. Overrides can defer or skip the item reveal.
    /// </summary>
    protected virtual void OnCircleTransitionDone()
    {
        RevealNewItems();
    }

    protected void RevealNewItems()
    {
        // The blocker stays up for the whole reveal. StartLevel, passed as the reveal's completion
        // callback, lowers it again.
        m_Touchblocker.gameObject.SetActive(true);
        if (m_LayoutProgression != null)
        {
           m_LayoutProgression.StartItemRevealSequence(StartLevel);
        }
        else
        {
            // Without a layout progression there is nothing to reveal, so the level starts at
            // once.
            StartLevel();
        }
    }

    protected virtual void StartLevel()
    {
        m_Touchblocker.gameObject.SetActive(false);
    }

    #endregion // Protected Methods

    #region Private Methods

    /// <summary>
    /// Completed rewards not yet revealed are queued for the reveal, and completed,
    /// already-revealed ones are skipped. Incomplete rewards become locked, unless the level
    /// unlocks everything. Crate contents are parsed as food items and chest contents as
    /// decorations, and anything that parses to NONE goes to the other list. A reward that is
    /// neither a crate nor a chest is ignored.
    /// </summary>
    private void ParseSupplyDropRewards()
    {
        List<SupplyDropRewardInfo> supplyDropRewards = AchievementManager.Instance.GetSupplyDropRewardsForCharacter(m_CurrentLevel.CharacterId);
        for (int iReward = 0; iReward < supplyDropRewards.Count; iReward++)
        {
            SupplyDropRewardInfo rewardInfo = supplyDropRewards[iReward];

            // Add this to the revealed list and don't lock it
            if (rewardInfo.Achievement.IsCompleted)
            {
                if (!rewardInfo.HasBeenRevealed)
                {
                    m_NewSupplyDrops.Add(rewardInfo);
                }
            }
            else if (!m_CurrentLevel.UnlockAllItems)
            { // Add this to the locked list if the current level expects locked items.
                if (rewardInfo is CrateRewardInfo)
                {
                    for (int iItem = 0; iItem < rewardInfo.RewardContent.Count; iItem++)
                    {
                        eFoodItemId foodItemId = eFoodItemId.SafeCast(rewardInfo.RewardContent[iItem]);
                        if (foodItemId != eFoodItemId.NONE)
                        {
                            m_LockedFoodItems.Add(foodItemId);
                        }
                        else
                        {
                            m_OtherLockedItems.Add(rewardInfo.RewardContent[iItem]);
                        }
                    }
                }
                else if (rewardInfo is ChestRewardInfo)
                {
                    for (int iItem = 0; iItem < rewardInfo.RewardContent.Count; iItem++)
                    {
                        eDecorationId decoId = eDecorationId.SafeCast(rewardInfo.RewardContent[iItem]);
                        if (decoId != eDecorationId.NONE)
                        {
                            m_LockedDecorations.Add(decoId);
                        }
                        else
                        {
                            m_OtherLockedItems.Add(rewardInfo.RewardContent[iItem]);
                        }
                    }
                }
            }
        }
    }

    private void SetRandomSeed()
    {
        if(m_CurrentLevel == null)
        {
            return;
        }

        // Adds up the ASCII bytes of the character id.
        byte[] characterAsciCodes = System.Text.Encoding.ASCII.GetBytes((string)m_CurrentLevel.CharacterId);
        int characterAsciCodeSum = 0;
        for(int iAsci = 0; iAsci < characterAsciCodes.Length; ++iAsci)
        {
            characterAsciCodeSum += characterAsciCodes[iAsci];
        }

        // Example: an ASCII sum of 1234 and a LevelIndex of 3 give "001234" + "03" = "00123403",
        // so the seed is 123403.
        string seedString = characterAsciCodeSum.ToString("D6") + m_CurrentLevel.LevelIndex.ToString("D2");
        int seed;
        // If parsing fails, for example with a negative LevelIndex, the seed is left at 0.
        int.TryParse(seedString, out seed);
        Random.InitState(seed);
    }

    #endregion // Private Methods
}
