/*
 * Tracks game progress through one shared achievement table. The constructor reads achievement
 * categories from an XML resource into a map of category to achievement name to Achievement,
 * creating a subclass when an element names one in its classType attribute. Initialize then loads
 * per-character progress from one JSON string kept by SaveManager: level star counts, previous
 * stars and level states, played dialogue cutscenes and packs to reveal. It also builds crate,
 * chest and monument reward lists by pairing reward achievements with level triggers read from the
 * "Configurations" JSON file. Keys such as "{character}_LEVELS" and "{character}_LEVEL_{n}" tie
 * these together, and most state-changing calls end in Save, which re-encodes all progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// Keeps track of game progress for acheivements like unlocking a new level.
/// </summary>
public class AchievementManager
{
    // General
    public const string GENERIC_ACHIEVEMENT_CATEGORY = "Generic";
    /// <summary>
    /// Resources path of the achievement definitions, given without a file extension as
    /// Resources.Load requires; LoadAchievements logs an error and loads no achievements when no
    /// TextAsset is found there.
    /// </summary>
    private const string XML_PATH = "XML/Achievements";
    private const string ACHIEVEMENT_CATEGORIES_ELEMENT = "AchievementCategory";
    private const string ACHIEVEMENT_ELEMENT = "Achievement";
    private const string NAME_GENERIC_ATTRIBUTE = "name";
    /// <summary>
    /// Optional attribute on an achievement element naming the type to instantiate; when it is
    /// absent the base Achievement type is used.
    /// </summary>
    private const string CLASS_TYPE_GENERIC_ATTRIBUTE = "classType";
    private static AchievementManager m_Instance;

    // Achievement Defaults
    public const int NUMBER_OF_STARS_PER_LEVEL = 3;
    /// <summary>
    /// Number of garage entries that LoadDefaultPreviousLevelStates gives each character, all
    /// starting in the LOCKED state.
    /// </summary>
    public const int NUMBER_OF_GARAGES_PER_MAP = 2;
    /// <summary>
    /// Builds a category key from a character id and a category suffix; a character whose ToString
    /// is "A" has its levels under "A_LEVELS" and its crates under "A_CRATES".
    /// </summary>
    private const string ACHIEVEMENT_CATEGORY_FORMAT = "{0}_{1}";
    /// <summary>
    /// Builds an achievement key from character id, item suffix and a one-based number; level index
    /// 2 of character "A" becomes "A_LEVEL_3", because callers pass index + 1.
    /// </summary>
    private const string ACHIEVEMENT_FORMAT = "{0}_{1}_{2}";
    /// <summary>
    /// Shape of each saved previous-level-state entry, "{type}-{state}"; LoadPreviousLevelStates
    /// splits on the character at position 3 of this format, which is the '-', so changing the
    /// format also changes the separator used on load.
    /// </summary>
    private const string PREV_LEVEL_STATE_FORMAT = "{0}-{1}";

    // Achievement Levels
    private const string LEVEL_CATEGORY_SUFFIX = "LEVELS";
    /// <summary>
    /// Per-level achievement names must follow ACHIEVEMENT_FORMAT with this suffix, or
    /// IsLevelComplete, CompleteLevel and ResetLevel cannot find them by index.
    /// </summary>
    private const string LEVEL_ACHIEVEMENT_SUFFX = "LEVEL";

    // Achievement Crates
    private const string CRATE_CATEGORY_SUFFIX = "CRATES";
    /// <summary>
    /// Crate reward achievements are looked up as "{character}_CRATE_{n}" within the
    /// "{character}_CRATES" category, with n starting at 1.
    /// </summary>
    private const string CRATE_ACHIEVEMENT_SUFFIX = "CRATE";

    // Achievement Chests
    private const string CHEST_CATEGORY_SUFFIX = "CHESTS";
    /// <summary>
    /// Chest reward achievements are looked up as "{character}_CHEST_{n}" within the
    /// "{character}_CHESTS" category.
    /// </summary>
    private const string CHEST_ACHIEVEMENT_SUFFIX = "CHEST";

    // Achievement Monuments
    private const string MONUMENT_CATEGORY_SUFFIX = "MONUMENTS";
    /// <summary>
    /// Monument reward achievements are looked up as "{character}_MONUMENT_{n}" within the
    /// "{character}_MONUMENTS" category.
    /// </summary>
    private const string MONUMENT_ACHIEVEMENT_SUFFIX = "MONUMENT";

    // Save Key Map
    private const string ACHIEVEMENT_SAVE_KEY = "ACHIEVEMENT_SYSTEM";
    /// <summary>
    /// The following keys name sections of the saved JSON object; renaming one makes existing saves
    /// miss that section, which then loads as defaults.
    /// </summary>
    private const string STAR_RANKING_KEY = "STAR_RANKING";
    private const string PREV_STAR_RANKING_KEY = "PREV_STAR_RANKING";
    private const string PREV_LEVEL_STATE_KEY = "PREV_LEVEL_STATE";
    private const string CRATE_REWARDS_KEY = "CRATE_REWARDS";
    private const string CHEST_REWARDS_KEY = "CHEST_REWARDS";
    private const string NEXT_CHEST_COST_INDEX_KEY = "NEXT_CHEST_COST_INDEX";
    private const string DIALOGUE_CUTSCENE_KEY = "DIALOGUE_CUTSCENES_PLAYED";
    private const string PACKS_TO_REVEAL_IN_CREATIVITY_LAB_KEY = "PACKS_TO_REVEAL_IN_CREATIVITY_LAB";

    /// <summary>
    /// Configuration key whose array value supplies the star cost for each chest, in order;
    /// LoadChestRewards reads it into m_ChestCosts.
    /// </summary>
    private const string CHEST_COST_KEY = "ChestCost";

    /// <summary>
    /// Position in m_ChestCosts handed to the next chest by AssignChestRewardCost, which then
    /// advances it by one; it is saved inside the chest rewards section and reduced by
    /// Reset(characterId).
    /// </summary>
    private int m_NextChestCostIndex = 0;

    // achievements in the form of a Category -> Achievemnet Name -> Achievement
    private Dictionary<string, SortedDictionary<string, Achievement>> m_Achievements = new Dictionary<string, SortedDictionary<string, Achievement>> ();
    /// <summary>
    /// For each character, one star count per level, indexed by zero-based level index; missing or
    /// unreadable saved data yields one zero per level in the character's levels category.
    /// </summary>
    private Dictionary<eCharacterId, List<int>> m_LevelStarRankings = new Dictionary<eCharacterId, List<int>> ();

    /// <summary>
    /// For each character, the star count each level had before the latest SetNumberOfStars call,
    /// so a caller can compare old and new counts.
    /// </summary>
    private Dictionary<eCharacterId, List<int>> m_PreviousLevelStarRankings = new Dictionary<eCharacterId, List<int>>();

    /// <summary>
    /// For each character and level type, the last level state recorded through
    /// SetPreviousLevelState, indexed by level index within that type.
    /// </summary>
    private Dictionary<eCharacterId, Dictionary<MapNode.eLevelType, List<LevelIcon.eLevelState>>> m_PreviousLevelStates = new Dictionary<eCharacterId, Dictionary<MapNode.eLevelType, List<LevelIcon.eLevelState>>>();

    /// <summary>
    /// Crate reward infos per character, in one-based achievement number order; rebuilt each time
    /// Load runs.
    /// </summary>
    private Dictionary<eCharacterId, List<CrateRewardInfo>> m_CrateRewards = new Dictionary<eCharacterId, List<CrateRewardInfo>>();

    /// <summary>
    /// Chest reward infos per character, built the same way as crates and then given costs from
    /// m_ChestCosts.
    /// </summary>
    private Dictionary<eCharacterId, List<ChestRewardInfo>> m_ChestRewards = new Dictionary<eCharacterId, List<ChestRewardInfo>>();
    /// <summary>
    /// Monument reward infos per character; unlike crates and chests they are built without any
    /// saved per-reward data.
    /// </summary>
    private Dictionary<eCharacterId, List<MonumentRewardInfo>> m_MonumentRewards = new Dictionary<eCharacterId, List<MonumentRewardInfo>>();

    /// <summary>
    /// Star costs read from the ChestCost configuration array; chests hold an index into this list.
    /// </summary>
    private List<int> m_ChestCosts = new List<int>();

    /// <summary>
    /// Dialogue ids recorded as played, per character; entries are created on the first
    /// SaveDialogueCutscene call for that character.
    /// </summary>
    private Dictionary<eCharacterId, List<string>> m_DialogueCutscenesPlayed = new Dictionary<eCharacterId, List<string>>();

    // Packs whose items are to be revealed in the Creativity Lab.
    private List<string> m_PacksRevealedInCreativityLab = new List<string>();

    #region Instance Interfaces
    /// <summary>
    /// Only the XML definitions load here; saved progress and reward lists stay empty until
    /// Initialize is called.
    /// </summary>
    private AchievementManager()
    {
        LoadAchievements();
    }

    /// <summary>
    /// Creates the manager on first access; any later access returns that same object.
    /// </summary>
    public static AchievementManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new AchievementManager();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Lets callers check for an existing manager without the side effect of creating one and
    /// loading the XML.
    /// </summary>
    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    /// <summary>
    /// Returns the live nested dictionary, so callers that change it change the manager's state.
    /// </summary>
    public Dictionary<string, SortedDictionary<string, Achievement>> Achievements
    {
        get { return m_Achievements; }
    }

    // Clears the manager to null.
    ~AchievementManager()
    {
        m_Instance = null;
        m_Achievements.Clear();
        m_Achievements = null;
    }
    #endregion //Instance Interfaces

    /// <summary>
    /// Unlocks all achievements that are unlocked by completing the incoming achievementName.
    /// </summary>
    /// <param name="achievementName"></param>
    public void UnlockAchievement(string achievementName, bool isCompleted)
    {
        // Go through all keys
        foreach (SortedDictionary<string, Achievement> categorizedAchievements in m_Achievements.Values)
        {
            // Go through all achievements of the category.
            foreach (Achievement achievement in categorizedAchievements.Values)
            {
                // If it is unlocked by the incoming achievementName then unlock it
                if (achievement.UnlockedBy == achievementName)
                {
                    // Passing false for isCompleted sets IsLocked to true, so the same call both
                    // unlocks and relocks dependants.
                    achievement.IsLocked = !isCompleted;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first unlocked, incomplete achievement in the category's key order, which is the
    /// string order of achievement names in the SortedDictionary; returns null for an unknown
    /// category.
    /// </summary>
    public Achievement FindNextIncompleteAchievement(string category = GENERIC_ACHIEVEMENT_CATEGORY)
    {
        if (m_Achievements != null && m_Achievements.ContainsKey(category))
        {
            foreach (Achievement achievement in m_Achievements[category].Values)
            {
                if (!achievement.IsLocked && !achievement.IsCompleted)
                {
                    return achievement;
                }
            }
        }

        // Could not find an incomplete achievement >.<;
        return null;
    }

    /// <summary>
    /// Scans every category for a reward with this name whose achievement is unlocked and not
    /// completed, returning the first such reward or null.
    /// </summary>
    public Achievement.sReward FindNextIncompleteAchievementReward(string rewardName)
    {
        if (m_Achievements == null)
        {
            return null;
        }

        foreach (SortedDictionary<string, Achievement> categorizedAchievements in m_Achievements.Values)
        {
            foreach (Achievement achievement in categorizedAchievements.Values)
            {
                foreach (Achievement.sReward reward in achievement.Rewards)
                {
                    // The lock and completion test is on the owning achievement, so a matching
                    // reward on a locked or finished achievement is skipped and the search
                    // continues.
                    if (!achievement.IsLocked && !achievement.IsCompleted && reward.m_RewardName.Equals(rewardName))
                    {
                        return reward;
                    }
                }
            }
        }

        // Could not find an incomplete achievement.
        return null;
    }

    /// <summary>
    /// Finds the first repeatable achievement of a category.
    /// </summary>
    /// <param name="category"></param>
    /// <returns>The next abailable repeatable achievement. Null if none found.</returns>
    public Achievement FindNextRepeatableAchievement(string category = GENERIC_ACHIEVEMENT_CATEGORY)
    {
        if (m_Achievements != null && m_Achievements.ContainsKey(category))
        {
            foreach (Achievement achievement in m_Achievements[category].Values)
            {
                // Only the repeatable flag is checked; locked or completed state does not exclude
                // an achievement here.
                if (achievement.IsRepeatable == true)
                {
                    return achievement;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Gets a dictionary of achievements for iteration by categoy name.
    /// </summary>
    /// <param name="achievementCategory"></param>
    /// <returns></returns>
    public virtual SortedDictionary<string, Achievement> GetAchievements(string achievementCategory = GENERIC_ACHIEVEMENT_CATEGORY)
    {
        // Returns the stored dictionary itself, not a copy, or null when the category was never
        // loaded.
        if (m_Achievements.ContainsKey(achievementCategory))
        {
            return m_Achievements[achievementCategory];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first reward whose name equals rewardID, searching categories and achievements
    /// in enumeration order.
    /// </summary>
    public Achievement.sReward GetReward(string rewardID)
    {
        // Go through all categories.
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                // Go through all rewards.
                foreach (Achievement.sReward reward in achievement.Rewards)
                {
                    // If the reward's name matches the reward ID return it.
                    if (reward.m_RewardName == rewardID)
                    {
                        return reward;
                    }
                }
            }
        }

        // If we cannot find a reward return an empty one.
        return new Achievement.sReward();
    }

    /// <summary>
    /// True when any achievement lists a reward with this exact name, whatever the achievement's
    /// lock or completion state.
    /// </summary>
    public bool IsReward(string objectName)
    {
        // Go through all categories.
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                // Go through all rewards.
                foreach (Achievement.sReward reward in achievement.Rewards)
                {
                    // If the reward's name matches the reward ID return it.
                    if (reward.m_RewardName == objectName)
                    {
                        return true;
                    }
                }
            }
        }

        // No reward was found.
        return false;
    }

    /// <summary>
    /// The first achievement found with a reward of this name decides the answer; a later
    /// achievement offering the same reward is not consulted.
    /// </summary>
    public bool IsRewardEarned(string rewardName)
    {
        // Go through all categories.
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                // Go through all rewards.
                foreach (Achievement.sReward reward in achievement.Rewards)
                {
                    // If the reward's name matches the reward ID return it.
                    if (reward.m_RewardName == rewardName)
                    {
                        return achievement.IsCompleted;
                    }
                }
            }
        }

        // No reward was found.
        return false;
    }

    /// <summary>
    /// Searches all categories for the first achievement with this name and reports its completion;
    /// an unknown name reports false.
    /// </summary>
    public bool IsAchievementCompleted(string achievementName)
    {
        // Go through all categories.
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                if (achievement.Name == achievementName)
                {
                    return achievement.IsCompleted;
                }
            }
        }

        // No achievement was found.
        return false;
    }

    /// <summary>
    /// An unknown name reports false, so it looks the same as an achievement that exists and is
    /// unlocked.
    /// </summary>
    public bool IsAchievementLocked(string achievementName)
    {
        // Go through all categories.
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                if (achievement.Name == achievementName)
                {
                    return achievement.IsLocked;
                }
            }
        }

        // No achievement was found.
        return false;
    }

    /// <summary>
    /// True only when one achievement has the given name and also lists the named reward.
    /// </summary>
    public bool IsRewardOfAchievement(string rewardName, string achievementName)
    {
        // Go through all categories.
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                foreach (Achievement.sReward reward in achievement.Rewards)
                {
                    // If the reward's name matches the reward ID return it.
                    if (reward.m_RewardName == rewardName && achievement.Name == achievementName)
                    {
                        return true;
                    }
                }
            }
        }

        // Default
        return false;
    }

    /// <summary>
    /// Calls Reset on every loaded achievement in every category.
    /// </summary>
    public void ResetAchievements()
    {
        foreach (SortedDictionary<string, Achievement> achievementSortedDictionary in m_Achievements.Values)
        {
            // Go through all achievements.
            foreach (Achievement achievement in achievementSortedDictionary.Values)
            {
                achievement.Reset();
            }
        }
    }

    /// <summary>
    /// Resets only the achievements of one category; an unknown category key does nothing.
    /// </summary>
    public void ResetAchievements(string dictionaryKey)
    {
        if (m_Achievements.ContainsKey(dictionaryKey))
        {
            foreach (Achievement achievement in m_Achievements[dictionaryKey].Values)
            {
                achievement.Reset();
            }
        }
    }

    #region AchievementLoading
    /// <summary>
    /// Loads the Achievements from the XML file. Will iterate through the file and load each achievement up into the mAgievement Dictionary.
    /// </summary>
    private void LoadAchievements()
    {
        // Read in the fileText of the XML at XML_PATH.
        TextAsset achievementFile = Resources.Load(XML_PATH) as TextAsset;

        // Without the resource the table stays empty, and every later lookup by category finds
        // nothing.
        if (achievementFile == null)
        {
            Debug.LogError("**** AchievementManager, LoadAchievements : The path of the achievement XML doesn't exist.");
            return;
        }

        // Turn it into a parsable document.
        Mono.Xml.SecurityParser securityParser = new Mono.Xml.SecurityParser();
        // Mono.Xml.SecurityParser turns the XML text into a SecurityElement tree that the category
        // and achievement lookups walk.
        securityParser.LoadXml(achievementFile.text);
        SecurityElement TopLayer = securityParser.ToXml();

        // Retrieve the achievement categories.
        ArrayList AchievementCategoriesElements = TopLayer.GetElementsByTagName(ACHIEVEMENT_CATEGORIES_ELEMENT);

        if (AchievementCategoriesElements != null)
        {
            // For each category, make a new list of achievements and iterate through all of the achievements to add them to the proper dictionary.
            foreach (SecurityElement CatergoryElement in AchievementCategoriesElements)
            {
                // A nameless category stops the whole load; categories added before it stay, and
                // none after it are read.
                if (!CatergoryElement.Attributes.ContainsKey(NAME_GENERIC_ATTRIBUTE))
                {
                    Debug.LogError("**** AchievementManager, LoadAchievements : Each achievement category needs a name");
                    return;
                }

                string categoryName = CatergoryElement.Attribute(NAME_GENERIC_ATTRIBUTE);
                // Dictionary.Add throws if two categories share a name, so category names must be
                // unique in the XML.
                m_Achievements.Add(categoryName, new SortedDictionary<string, Achievement>());

                LoadAchievementElements(categoryName, CatergoryElement.GetElementsByTagName(ACHIEVEMENT_ELEMENT));
            }
        }
    }

    /// <summary>
    /// Loads each achievement element contained within.
    /// Adds each achievement it loads to the proper category dictionary based on name.
    /// </summary>
    /// <param name="achievements"></param>
    private void LoadAchievementElements(string category, ArrayList achievements)
    {
        // A null list of achievement elements leaves the category empty.
        if (achievements != null)
        {
            foreach (SecurityElement achievementElement in achievements)
            {
                // Base type
                Type achievementType = Type.GetType(ACHIEVEMENT_ELEMENT);

                // If a class type for the achievement type was specified use that instead
                if (achievementElement.Attributes != null && achievementElement.Attributes.ContainsKey(CLASS_TYPE_GENERIC_ATTRIBUTE))
                {
                    // The classType value is passed to Type.GetType as written; if it cannot be
                    // resolved the element is logged and skipped.
                    achievementType = Type.GetType(achievementElement.Attribute(CLASS_TYPE_GENERIC_ATTRIBUTE));

                    if (achievementType == null)
                    {
                        Debug.LogError("Achievement of type : " + achievementElement.Attribute(CLASS_TYPE_GENERIC_ATTRIBUTE) + " could not be instantiated");
                        continue;
                    }
                }

                // Creat the achievement.
                Achievement achievement = Activator.CreateInstance(achievementType, new object[] { achievementElement }) as Achievement;

                // On a duplicate name the first achievement is kept and the later one is logged
                // and dropped.
                if (m_Achievements[category].ContainsKey(achievement.Name))
                {
                    Debug.LogError("**** AchievementManager, LoadAchievementElements: Two achievements have the same name : " + achievement.Name);
                    continue;
                }

                m_Achievements[category].Add(achievement.Name, achievement);
            }
        }
    }
    #endregion

    /// <summary>
    /// Read-only wrapper over the live list, so it reflects later additions and clears without
    /// being fetched again.
    /// </summary>
    public IList<string> PacksToRevealInCreativityLab { get { return m_PacksRevealedInCreativityLab.AsReadOnly(); } }

    #region New Config-dependent achievement system

    /// <summary>
    /// Must run after construction and before any star, level-state, reward or dialogue query,
    /// because it fills those tables from the save.
    /// </summary>
    public void Initialize()
    {
        Load();
    }

    /// <summary>
    /// Sums completed level achievements over each id yielded by eCharacterId.STRAWBERRY.Values.
    /// </summary>
    public int GetNumLevelsCompleted()
    {
        int result = 0;
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            result += GetNumLevelsCompleted(characterId);
        }
        return result;
    }

    /// <summary>
    /// Counts completed achievements in the "{character}_LEVELS" category; a character without that
    /// category counts 0.
    /// </summary>
    public int GetNumLevelsCompleted(eCharacterId characterId)
    {
        int levelNum = 0;
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory))
        {
            foreach (Achievement achievement in m_Achievements[achievementCategory].Values)
            {
                if (achievement.IsCompleted)
                {
                    levelNum++;
                }
            }
        }
        return levelNum;
    }

    /// <summary>
    /// levelIndex is zero-based; the range check compares it with the category's size, and the
    /// lookup key uses levelIndex + 1.
    /// </summary>
    public bool IsLevelComplete(eCharacterId characterId, int levelIndex)
    {

        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory) && m_Achievements[achievementCategory].Count > levelIndex)
        {
            string achievementKey = string.Format(ACHIEVEMENT_FORMAT, characterId.ToString(), LEVEL_ACHIEVEMENT_SUFFX, (levelIndex + 1));
            return m_Achievements[achievementCategory][achievementKey].IsCompleted;
        }
        // Returns false for a missing category or an index at or beyond the category's size, after
        // logging.
        Debug.LogError("No achivement found for " + characterId + " level:" + levelIndex + ". Returning false.");
        return false;
    }

    /// <summary>
    /// Must be called when the level is passed.
    /// Performs check between previous achievement numStars and current numStar to set the appropriate number of Stars.
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <param name="numStars"></param>
    public void CompleteLevel(eCharacterId characterId, int levelIndex, int numStars)
    {

        // Marks the level done, records stars and saves; an out-of-range index or a missing
        // category does nothing.
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory) && m_Achievements[achievementCategory].Count > levelIndex)
        {
            string achievementKey = string.Format(ACHIEVEMENT_FORMAT, characterId.ToString(), LEVEL_ACHIEVEMENT_SUFFX, levelIndex + 1);
            m_Achievements[achievementCategory][achievementKey].IsCompleted = true;
            // A level reported with 0 or fewer stars is still recorded with 1, so a completed
            // level always has at least one star; for example numStars 0 stores 1.
            SetNumberOfStars(characterId, levelIndex, numStars < 1 ? 1 : numStars);
            Save();
        }
    }

    /// <summary>
    /// Marks the level as not completed and resets its stars.
    /// </summary>
    /// <param name="levelIndex"></param>
    public void ResetLevel(eCharacterId characterId, int levelIndex)
    {
        // Clears completion and sets both the current and previous star counts to 0; it does not
        // call Save, so the change is written only by a later saving call.
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory) && m_Achievements[achievementCategory].Count > levelIndex)
        {
            string achievementKey = string.Format(ACHIEVEMENT_FORMAT, characterId.ToString(), LEVEL_ACHIEVEMENT_SUFFX, (levelIndex + 1));
            m_Achievements[achievementCategory][achievementKey].IsCompleted = false;
            ResetNumberOfStars(characterId, levelIndex);
        }
    }

    /// <summary>
    /// Indexes the category directly, so the character must have a "{character}_LEVELS" category.
    /// </summary>
    public int GetNumberOfLevels(eCharacterId characterId)
    {
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        return m_Achievements[achievementCategory].Count;
    }

    /// <summary>
    /// Sum of level counts over each id yielded by eCharacterId.STRAWBERRY.Values.
    /// </summary>
    public int GetNumberOfLevels()
    {
        int levelNum = 0;
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            levelNum += GetNumberOfLevels(characterId);
        }
        return levelNum;
    }

    /// <summary>
    /// Total stars earned over each id yielded by eCharacterId.STRAWBERRY.Values.
    /// </summary>
    public int GetNumberOfStars()
    {
        int starsCompleted = 0;
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            starsCompleted += GetNumberOfStars(characterId);
        }
        return starsCompleted;
    }

    /// <summary>
    /// Sums the star list of one character; a character with no list counts 0.
    /// </summary>
    public int GetNumberOfStars(eCharacterId characterId)
    {
        int starsCompleted = 0;
        if (m_LevelStarRankings.ContainsKey(characterId))
        {
            for (int i = 0; i < m_LevelStarRankings[characterId].Count; i++)
            {
                starsCompleted += GetNumberOfStars(characterId, i);
            }
        }
        return starsCompleted;
    }

    /// <summary>
    /// Used at level to display appropriate items.
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <returns></returns>
    public int GetNumberOfStars(eCharacterId characterId, int levelIndex)
    {
        // Returns the stored count for a valid index; a missing character or an index past the
        // list logs an error and yields 0.
        if (m_LevelStarRankings.ContainsKey(characterId) && m_LevelStarRankings[characterId].Count > levelIndex)
        {
            return m_LevelStarRankings[characterId][levelIndex];
        }

        // This will cause errors if we ever add another level and do not add a special number.
        Debug.LogError("Character ID not found in m_LevelStarRanking or level index required is greater than the number of levels.");
        return 0;
    }

    /// <summary>
    /// Used at level to display appropriate items.
    /// </summary>
    public int GetPreviousNumberOfStars(eCharacterId characterId, int levelIndex)
    {
        // Same lookup as GetNumberOfStars but on the snapshot taken before the last star update.
        if (m_PreviousLevelStarRankings.ContainsKey(characterId) && m_PreviousLevelStarRankings[characterId].Count > levelIndex)
        {
            return m_PreviousLevelStarRankings[characterId][levelIndex];
        }

        // This will cause errors if we ever add another level and do not add a special number.
        Debug.LogError("Character ID not found in m_PreviousLevelStarRankings or level index required is greater than the number of levels.");
        return 0;
    }

    public LevelIcon.eLevelState GetPreviousLevelState(eCharacterId characterId, MapNode.eLevelType type, int levelIndex)
    {
        // All three levels must exist, namely character, level type and index within that type's
        // list, before the stored state is read.
        if (m_PreviousLevelStates.ContainsKey(characterId) && 
            m_PreviousLevelStates[characterId].ContainsKey(type) && 
            m_PreviousLevelStates[characterId][type].Count > levelIndex)
        {
            return m_PreviousLevelStates[characterId][type][levelIndex];
        }

        // This will cause errors if we ever add another level and do not add a special number.
        Debug.LogError("Character ID not found in m_PreviousLevelStates or level index required is greater than the number of levels.");
        // Falls back to LOCKED when the state is missing.
        return LevelIcon.eLevelState.LOCKED;
    }

    /// <summary>
    /// Builds a new list holding the character's chests followed by its crates, both as
    /// SupplyDropRewardInfo; the reward objects inside are the stored ones, not copies.
    /// </summary>
    public List<SupplyDropRewardInfo> GetSupplyDropRewardsForCharacter(eCharacterId characterId)
    {
        List<SupplyDropRewardInfo> rewards = new List<SupplyDropRewardInfo>();

        if (m_ChestRewards.ContainsKey(characterId))
        {
            foreach (ChestRewardInfo chest in m_ChestRewards[characterId])
            {
                rewards.Add(chest);
            }
        }

        if (m_CrateRewards.ContainsKey(characterId))
        {
            foreach (CrateRewardInfo crate in m_CrateRewards[characterId])
            {
                rewards.Add(crate);
            }
        }

        return rewards;
    }

    /// <summary>
    /// Copies references into a new list, so adding to or removing from the result does not change
    /// the stored list.
    /// </summary>
    public List<ChestRewardInfo> GetChestRewardsForCharacter(eCharacterId characterId)
    {
        List<ChestRewardInfo> rewards = new List<ChestRewardInfo>();

        if (m_ChestRewards.ContainsKey(characterId))
        {
            foreach (ChestRewardInfo chest in m_ChestRewards[characterId])
            {
                rewards.Add(chest);
            }
        }

        return rewards;
    }

    /// <summary>
    /// Per-character crate list copy; empty when the character has no crates.
    /// </summary>
    public List<CrateRewardInfo> GetCrateRewards(eCharacterId characterId)
    {
        List<CrateRewardInfo> rewards = new List<CrateRewardInfo>();

        if (m_CrateRewards.ContainsKey(characterId))
        {
            foreach (CrateRewardInfo crate in m_CrateRewards[characterId])
            {
                rewards.Add(crate);
            }
        }
        return rewards;
    }

    /// <summary>
    /// Concatenates the crate lists of each id yielded by eCharacterId.STRAWBERRY.Values, in that
    /// order.
    /// </summary>
    public List<CrateRewardInfo> GetCrateRewards()
    {
        List<CrateRewardInfo> crates = new List<CrateRewardInfo>();
        foreach (eCharacterId characterID in eCharacterId.STRAWBERRY.Values)
        {
            crates.AddRange(GetCrateRewards(characterID));
        }
        return crates;
    }

    /// <summary>
    /// Counts completed chest achievements over every character that has a chest list.
    /// </summary>
    public int GetNumChestsRewarded()
    {
        int result = 0;
        foreach (eCharacterId characterID in m_ChestRewards.Keys)
        {
            foreach (ChestRewardInfo chest in m_ChestRewards[characterID])
            {
                if (chest.Achievement.IsCompleted)
                {
                    result++;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Counts completed crate achievements over every character that has a crate list.
    /// </summary>
    public int GetNumCratesRewarded()
    {
        int result = 0;
        foreach (eCharacterId characterID in m_CrateRewards.Keys)
        {
            foreach (CrateRewardInfo crate in m_CrateRewards[characterID])
            {
                if (crate.Achievement.IsCompleted)
                {
                    result++;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// First copies the current count into the previous list, then keeps the higher of the current
    /// count and numStars; with current 2 and numStars 1, previous becomes 2 and current stays 2,
    /// and with numStars 3 current becomes 3.
    /// </summary>
    public void SetNumberOfStars(eCharacterId characterId, int levelIndex, int numStars)
    {
        if (m_LevelStarRankings.ContainsKey(characterId) && m_LevelStarRankings[characterId].Count > levelIndex)
        {
            if (m_PreviousLevelStarRankings.ContainsKey(characterId) && m_PreviousLevelStarRankings[characterId].Count > levelIndex)
            {
                m_PreviousLevelStarRankings[characterId][levelIndex] = m_LevelStarRankings[characterId][levelIndex];
            }
            else
            {
                Debug.LogError("Character ID not found in m_PreviousLevelStarRankings or level index required is greater than the number of levels.");
            }

            // Mathf.Max means stars never drop through this call; only ResetNumberOfStars lowers
            // them.
            m_LevelStarRankings[characterId][levelIndex] = Mathf.Max(m_LevelStarRankings[characterId][levelIndex], numStars);
        }
        else
        {
            Debug.LogError("Character ID not found in m_LevelStarRanking or level index required is greater than the number of levels.");
        }
    }

    /// <summary>
    /// Each list is checked separately, so one list can still be zeroed when the other is missing
    /// or too short.
    /// </summary>
    public void ResetNumberOfStars(eCharacterId characterId, int levelIndex)
    {
        if (m_LevelStarRankings.ContainsKey(characterId) && m_LevelStarRankings[characterId].Count > levelIndex)
        {
            m_LevelStarRankings[characterId][levelIndex] = 0;
        }
        else
        {
            Debug.LogError("Character ID not found in m_LevelStarRanking or level index required is greater than the number of levels.");
        }

        if (m_PreviousLevelStarRankings.ContainsKey(characterId) && m_PreviousLevelStarRankings[characterId].Count > levelIndex)
        {
            m_PreviousLevelStarRankings[characterId][levelIndex] = 0;
        }
        else
        {
            Debug.LogError("Character ID not found in m_PreviousLevelStarRankings or level index required is greater than the number of levels.");
        }
    }

    /// <summary>
    /// Overwrites an existing slot only; it never grows the list, so a type or index that was not
    /// loaded logs an error instead.
    /// </summary>
    public void SetPreviousLevelState(eCharacterId characterId, MapNode.eLevelType type, int levelIndex, LevelIcon.eLevelState state)
    {
        if (m_PreviousLevelStates.ContainsKey(characterId) && 
            m_PreviousLevelStates[characterId].ContainsKey(type) && 
            m_PreviousLevelStates[characterId][type].Count > levelIndex)
        {
            m_PreviousLevelStates[characterId][type][levelIndex] = state;
        }
        else
        {
            Debug.LogError("Character ID not found in m_PreviousLevelStates or level index required is greater than the number of levels.");
        }
    }

    /// <summary>
    /// Must be called when returning to the main-menu to ensure that the current star counts have esentialy been accepted and are no longer considered previous stars.
    /// </summary>
    public void UpdatePreviousNumberOfStars(eCharacterId characterId)
    {
        // Calling SetNumberOfStars with each level's own current count copies current into
        // previous and leaves current unchanged, so after this call the two lists match.
        if (m_LevelStarRankings.ContainsKey(characterId))
        {
            for (int i = 0; i < m_LevelStarRankings[characterId].Count; ++i)
            {
                SetNumberOfStars(characterId, i, m_LevelStarRankings[characterId][i]);
            }
        }
    }

    /// <summary>
    /// Collects crates, then chests, then monuments whose trigger number equals levelIndex + 1; for
    /// level index 4 that is trigger number 5.
    /// </summary>
    public List<RewardInfo> GetRewardInfoForCharacterLevel(eCharacterId characterId, int levelIndex)
    {
        List<RewardInfo> rewards = new List<RewardInfo>();

        if (m_CrateRewards.ContainsKey(characterId))
        {
            foreach (CrateRewardInfo crate in m_CrateRewards[characterId])
            {
                if (crate.Trigger.TriggerNumber == (levelIndex + 1))
                {
                    rewards.Add(crate);
                }
            }
        }

        if (m_ChestRewards.ContainsKey(characterId))
        {
            foreach (ChestRewardInfo chest in m_ChestRewards[characterId])
            {
                if (chest.Trigger.TriggerNumber == (levelIndex + 1))
                {
                    rewards.Add(chest);
                }
            }
        }

        if (m_MonumentRewards.ContainsKey(characterId))
        {
            foreach (MonumentRewardInfo monument in m_MonumentRewards[characterId])
            {
                if (monument.Trigger.TriggerNumber == (levelIndex + 1))
                {
                    rewards.Add(monument);
                }
            }
        }
        return rewards;
    }

    /// <summary>
    /// New list holding the character's monument infos in achievement number order.
    /// </summary>
    public List<MonumentRewardInfo> GetMonumentInfoForCharacter(eCharacterId characterId)
    {
        List<MonumentRewardInfo> monuments = new List<MonumentRewardInfo>();

        if (m_MonumentRewards.ContainsKey(characterId))
        {
            foreach (MonumentRewardInfo rewardInfo in m_MonumentRewards[characterId])
            {
                monuments.Add(rewardInfo);
            }
        }

        return monuments;
    }

    /// <summary>
    /// Totals completed monuments over every character that has a monument list.
    /// </summary>
    public int GetNumberOfMonumentsUnlocked()
    {
        int result = 0;
        foreach (eCharacterId characterID in m_MonumentRewards.Keys)
        {
            result += GetNumberOfMonumentsUnlocked(characterID);
        }
        return result;
    }

    /// <summary>
    /// Indexes the monument dictionary directly, so the character must have a monument list.
    /// </summary>
    public int GetNumberOfMonumentsUnlocked(eCharacterId character)
    {
        int result = 0;

        foreach(MonumentRewardInfo monument in m_MonumentRewards[character])
        {
            if(monument.Achievement.IsCompleted)
            {
                ++result;
            }
        }

        return result;
    }

    /// <summary>
    /// True when every crate achievement of the character is completed; also true when the
    /// character has no crate list.
    /// </summary>
    public bool HasUnlockedAllCrateRewards(eCharacterId characterId)
    {
        return HasUnlockedAllRewards(characterId, m_CrateRewards);
    }

    public bool HasUnlockedAllChestRewards(eCharacterId characterId)
    {
        return HasUnlockedAllRewards(characterId, m_ChestRewards);
    }

    /// <summary>
    /// Zero-based position of the chest in the character's list, or -1 if absent; the character
    /// must have a chest list.
    /// </summary>
    public int GetChestRewardIndex(eCharacterId characterId, ChestRewardInfo chestReward)
    {
        return m_ChestRewards[characterId].IndexOf(chestReward);
    }

    public int GetMonumentRewardIndex(eCharacterId characterId, MonumentRewardInfo monumentReward)
    {
        return m_MonumentRewards[characterId].IndexOf(monumentReward);
    }

    /// <summary>
    /// An index beyond the list returns the last monument; with 3 monuments, index 5 returns index
    /// 2.
    /// </summary>
    public MonumentRewardInfo GetMonumentByIndex(eCharacterId characterId, int monumentIndex)
    {
        return m_MonumentRewards[characterId].Count > monumentIndex ? m_MonumentRewards[characterId][monumentIndex] : m_MonumentRewards[characterId][m_MonumentRewards[characterId].Count - 1];
    }

    /// <summary>
    /// Index of the first crate whose achievement is not completed, or -1 when all are completed or
    /// the character has none.
    /// </summary>
    public int NextCrateAchievementIndex(eCharacterId characterId)
    {
        return GetNextRewardIndex(characterId, m_CrateRewards);
    }

    public int NextChestAchievementIndex(eCharacterId characterId)
    {
        return GetNextRewardIndex(characterId, m_ChestRewards);
    }

    /// <summary>
    /// Marks the first incomplete crate achievement as completed, in list order; it does not save.
    /// </summary>
    public void UnlockNextCrate(eCharacterId characterId)
    {
        UnlockNextReward(characterId, m_CrateRewards);
    }

    public void UnlockNextChest(eCharacterId characterId)
    {
        UnlockNextReward(characterId, m_ChestRewards);
    }

    /// <summary>
    /// The post-increment passes the current index and then advances it: with m_NextChestCostIndex
    /// 4 the chest gets index 4 and the next chest will get 5.
    /// </summary>
    public void AssignChestRewardCost(ChestRewardInfo info)
    {
        if (info != null)
        {
            info.SetChestCost(m_ChestCosts, m_NextChestCostIndex++);
            Save();
        }
    }

    public void OnRewardInfoUpdated()
    {
        Save();
    }

    public void OnSubMapUpdated()
    {
        Save();
    }

    /// <summary>
    /// Adds the id without checking for an existing copy, then saves.
    /// </summary>
    public void SaveDialogueCutscene(eCharacterId characterId, string dialogueId)
    {
        if (!m_DialogueCutscenesPlayed.ContainsKey(characterId))
        {
            m_DialogueCutscenesPlayed.Add(characterId, new List<string>());
        }

        m_DialogueCutscenesPlayed[characterId].Add(dialogueId);

        Save();
    }

    /// <summary>
    /// List.Remove drops one occurrence only, so an id stored twice still reads as played after one
    /// reset.
    /// </summary>
    public void ResetDialogueCutscene(eCharacterId characterId, string dialogueId)
    {
        if (m_DialogueCutscenesPlayed.ContainsKey(characterId))
        {
            m_DialogueCutscenesPlayed[characterId].Remove(dialogueId);
            Save();
        }
    }

    /// <summary>
    /// False when the character has no entry or the id was never recorded.
    /// </summary>
    public bool HasPlayedDialogue(eCharacterId characterId, string dialogueId)
    {
        if (m_DialogueCutscenesPlayed.ContainsKey(characterId) && m_DialogueCutscenesPlayed[characterId].Contains(dialogueId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// One-based monument number, so the first monument is 1; 0 means the reward is not in the
    /// character's list.
    /// </summary>
    public int GetMonumentNumber(eCharacterId characterId, MonumentRewardInfo rewardInfo)
    {
        if (m_MonumentRewards.ContainsKey(characterId) && m_MonumentRewards[characterId].Contains(rewardInfo))
        {
            return m_MonumentRewards[characterId].IndexOf(rewardInfo) + 1;
        }

        return 0;
    }
    #endregion // new config-dependent achievements

    /// <summary>
    /// Clears the saved progress string first, resets all achievements and reward infos, flushes
    /// SaveManager, then reloads so every table rebuilds from defaults, and finally saves those
    /// defaults.
    /// </summary>
    public void Reset()
    {
        SaveManager.Instance.Save(ACHIEVEMENT_SAVE_KEY, string.Empty);
        ResetAchievements();
        m_NextChestCostIndex = 0;

        // Each id yielded by eCharacterId.STRAWBERRY.Values must have entries in all three reward
        // dictionaries, as they are indexed directly here.
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            m_CrateRewards[characterId].ForEach(r => r.Reset());
            m_ChestRewards[characterId].ForEach(r => r.Reset());
            m_MonumentRewards[characterId].ForEach(r => r.Reset());
        }

        SaveManager.Instance.Save();
        // Load sees the empty saved string, so star rankings, level states and reward infos take
        // their default values.
        Load();
        Save();
    }

    /// <summary>
    /// Resets one character's rewards while keeping chest cost positions consistent for the other
    /// characters.
    /// </summary>
    public void Reset(eCharacterId characterId)
    {
        // Delivered chests are the ones that consumed a cost index, so their count is how far the
        // shared index must move back.
        int numDeliveredChests = 0;
        foreach (ChestRewardInfo chest in m_ChestRewards[characterId])
        {
            if (chest.HasBeenDelivered)
            {
                numDeliveredChests++;
            }
        }

        // subtract delivered chests from the chest cost index
        m_NextChestCostIndex -= numDeliveredChests;

        // subtract similar amount for all other characterIDs
        foreach (eCharacterId characterID in m_ChestRewards.Keys)
        {
            if (characterID != characterId)
            {
                foreach (ChestRewardInfo chest in m_ChestRewards[characterID])
                {
                    // Shifts other characters' chests down by the same amount; with 2 delivered
                    // chests, a chest at cost index 5 moves to 3.
                    chest.SetChestCost(m_ChestCosts, chest.StarCostIndex - numDeliveredChests);
                }
            }
        }

        m_CrateRewards[characterId].ForEach(r => r.Reset());
        m_ChestRewards[characterId].ForEach(r => r.Reset());
        m_MonumentRewards[characterId].ForEach(r => r.Reset());

        Save();
    }

    /// <summary>
    /// Fills the caller's dictionary with crate infos read from a freshly loaded configuration
    /// file, passing no saved data, so each crate is initialized with an empty table.
    /// </summary>
    public void LoadCrateRewards(ref Dictionary<eCharacterId, List<CrateRewardInfo>> crateDict)
    {
        JSONFile configFile = ScriptableObject.CreateInstance<JSONFile>();
        string configPath = JSONFile.DefaultPathWithKey("Configurations");
        configFile.Initialize(configPath);

        LoadConfigRewardInfo<CrateRewardInfo>(ref crateDict, 
            configFile, 
            CRATE_CATEGORY_SUFFIX, 
            CRATE_ACHIEVEMENT_SUFFIX);
    }

    #region Save and Load

    /// <summary>
    /// Refreshes the Achievements on a hot-reload.
    /// </summary>
    public void ReloadAchievements()
    {
        // Rebuilds the achievement table from XML; reward lists made by Load keep the old
        // Achievement objects until Initialize runs again.
        m_Achievements.Clear();
        LoadAchievements();
    }

    /// <summary>
    /// Appends without removing duplicates, then saves.
    /// </summary>
    public void AddPacksToRevealInCreativityLab(List<string> packsToAdd)
    {
        m_PacksRevealedInCreativityLab.AddRange(packsToAdd);
        Save();
    }

    public void ClearPacksToRevealInCreativityLab()
    {
        m_PacksRevealedInCreativityLab.Clear();
        Save();
    }

    /// <summary>
    /// This will Save the achievement progress down to the player file.
    /// </summary>
    private void Save()
    {
        // Every section is rebuilt from the in-memory tables on each call and the whole object
        // replaces the previous save.
        Hashtable saveHash = new Hashtable();

        // Level
        Hashtable starRankingHash = new Hashtable();

        foreach (eCharacterId characterId in m_LevelStarRankings.Keys)
        {
            // Keys are characterId.ToString(), which the load methods rebuild the same way to
            // match them back.
            starRankingHash.Add(characterId.ToString(), m_LevelStarRankings[characterId]);
        }

        saveHash.Add(STAR_RANKING_KEY, starRankingHash);

        // Previous Level
        Hashtable prevStarRankingHash = new Hashtable();

        foreach (eCharacterId characterId in m_PreviousLevelStarRankings.Keys)
        {
            prevStarRankingHash.Add(characterId.ToString(), m_PreviousLevelStarRankings[characterId]);
        }

        saveHash.Add(PREV_STAR_RANKING_KEY, prevStarRankingHash);


        Hashtable prevLevelStateHash = new Hashtable();
        // format for state is {MapNode.eLevelType}-{LevelIcon.eLevelState}
        foreach (eCharacterId characterId in m_PreviousLevelStates.Keys)
        {
            List<string> previousLevelStateStrings = new List<string>();
            foreach (MapNode.eLevelType type in m_PreviousLevelStates[characterId].Keys)
            {
                // Each state becomes a "{type}-{state}" string such as "NORMAL-LOCKED", and all
                // types of a character are flattened into one list; on load they are regrouped by
                // type, keeping their order within each type.
                m_PreviousLevelStates[characterId][type].ForEach(s => previousLevelStateStrings.Add(string.Format(PREV_LEVEL_STATE_FORMAT, type.ToString(), s.ToString())));
            }
            prevLevelStateHash.Add(characterId.ToString(), previousLevelStateStrings);
        }

        saveHash.Add(PREV_LEVEL_STATE_KEY, prevLevelStateHash);

        // Crate Rewards
        Hashtable crateHash = new Hashtable();

        foreach (eCharacterId characterId in m_CrateRewards.Keys)
        {
            foreach (CrateRewardInfo crate in m_CrateRewards[characterId])
            {
                Hashtable crateSpecificHash = new Hashtable();
                crate.Serialize(crateSpecificHash);
                // Keyed by achievement name, which includes the character id through
                // ACHIEVEMENT_FORMAT, so entries for different characters do not collide.
                crateHash.Add(crate.Achievement.Name, crateSpecificHash);
            }
        }

        saveHash.Add(CRATE_REWARDS_KEY, crateHash);

        // Chest Rewards
        Hashtable chestHash = new Hashtable();
        // The shared next-cost index sits in the same table as the chest entries, next to the
        // achievement-name keys.
        chestHash.Add(NEXT_CHEST_COST_INDEX_KEY, m_NextChestCostIndex);

        foreach (eCharacterId characterId in m_ChestRewards.Keys)
        {
            foreach (ChestRewardInfo chest in m_ChestRewards[characterId])
            {
                Hashtable chestSpecificHash = new Hashtable();
                chest.Serialize(chestSpecificHash);
                chestHash.Add(chest.Achievement.Name, chestSpecificHash);
            }
        }

        saveHash.Add(CHEST_REWARDS_KEY, chestHash);

        // Dialogue Cutscenes
        Hashtable dialogueHash = new Hashtable();

        foreach (eCharacterId characterId in m_DialogueCutscenesPlayed.Keys)
        {
            dialogueHash.Add(characterId.ToString(), m_DialogueCutscenesPlayed[characterId]);
        }

        saveHash.Add(DIALOGUE_CUTSCENE_KEY, dialogueHash);

        // Packs revealed in Creativity Lab
        saveHash.Add(PACKS_TO_REVEAL_IN_CREATIVITY_LAB_KEY, m_PacksRevealedInCreativityLab);

        // The encoded JSON is stored through SaveManager under the single achievement save key.
        SaveManager.Instance.Save(ACHIEVEMENT_SAVE_KEY, BudgeJson.jsonEncode(saveHash));
    }

    /// <summary>
    /// This will load achievement progress saved onto the player file.
    /// </summary>
    private void Load()
    {
        // An empty or missing save decodes to no Hashtable, and each loader then falls back to its
        // defaults.
        string jsonString = SaveManager.Instance.Load(ACHIEVEMENT_SAVE_KEY, string.Empty);

        Hashtable fileHash = BudgeJson.jsonDecode(jsonString) as Hashtable;

        // The configuration file supplies the level triggers for crate, chest and monument
        // rewards.
        JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
        string jsonPath = JSONFile.DefaultPathWithKey("Configurations");
        jsonFile.Initialize(jsonPath);

        // Must run before LoadPreviousStarRanking, whose defaults copy values from
        // m_LevelStarRankings.
        LoadStarRanking(fileHash);

        LoadPreviousStarRanking(fileHash);

        LoadPreviousLevelStates(fileHash);

        LoadChestRewards(fileHash, jsonFile);

        LoadCrateRewards(fileHash, jsonFile);

        LoadPlayedDialogueCutscenes(fileHash);

        LoadPacksToRevealInCreativityLab(fileHash);

        // Monuments take no saved data, only the configuration triggers.
        LoadMonumentRewards(jsonFile);
    }

    private void LoadStarRanking(Hashtable savedHash)
    {
        m_LevelStarRankings.Clear();

        // Default rankings are one zero per level for each character, based on the size of its
        // levels category.
        if (savedHash == null || !savedHash.ContainsKey(STAR_RANKING_KEY))
        {
            LoadDefaultStarRanking();
        }
        else
        {
            Hashtable starRankingDictionaries = savedHash[STAR_RANKING_KEY] as Hashtable;
            if (starRankingDictionaries != null)
            {
                string characterIDStr = string.Empty;
                foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
                {
                    characterIDStr = characterId.ToString();
                    if (starRankingDictionaries.ContainsKey(characterIDStr))
                    {
                        ArrayList arr = starRankingDictionaries[characterIDStr] as ArrayList;
                        // A character whose saved value is not an array gets default rankings
                        // instead of an empty list.
                        if (arr == null)
                        {
                            LoadDefaultStarRanking(characterId);
                        }
                        else
                        {
                            List<int> starRankings = new List<int>();
                            foreach (object o in arr)
                            {
                                // Convert.ToInt32 accepts whatever numeric type the decoder
                                // produced; the saved list is kept with its saved length.
                                starRankings.Add(Convert.ToInt32(o));
                            }

                            m_LevelStarRankings.Add(characterId, starRankings);
                        }
                    }
                    else
                    {
                        LoadDefaultStarRanking(characterId);
                    }
                }
            }
            else
            {
                LoadDefaultStarRanking();
            }
        }
    }

    /// <summary>
    /// Same rules as LoadStarRanking, but applied to the previous star snapshot.
    /// </summary>
    private void LoadPreviousStarRanking(Hashtable savedHash)
    {
        m_PreviousLevelStarRankings.Clear();

        if (savedHash == null || !savedHash.ContainsKey(PREV_STAR_RANKING_KEY))
        {
            LoadDefaultPreviousStarRanking();
        }
        else
        {
            Hashtable starRankingDictionaries = savedHash[PREV_STAR_RANKING_KEY] as Hashtable;
            if (starRankingDictionaries != null)
            {
                string characterIDStr = string.Empty;
                foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
                {
                    characterIDStr = characterId.ToString();
                    if (starRankingDictionaries.ContainsKey(characterIDStr))
                    {
                        ArrayList arr = starRankingDictionaries[characterIDStr] as ArrayList;
                        if (arr == null)
                        {
                            // Default previous rankings copy the current rankings, so a character
                            // missing from this section shows no change between old and new stars.
                            LoadDefaultPreviousStarRanking(characterId);
                        }
                        else
                        {
                            List<int> starRankings = new List<int>();
                            foreach (object o in arr)
                            {
                                starRankings.Add(Convert.ToInt32(o));
                            }

                            m_PreviousLevelStarRankings.Add(characterId, starRankings);
                        }
                    }
                    else
                    {
                        LoadDefaultPreviousStarRanking(characterId);
                    }
                }
            }
            else
            {
                LoadDefaultPreviousStarRanking();
            }
        }
    }

    /// <summary>
    /// Rebuilds per-character level states from the "{type}-{state}" strings, or uses defaults
    /// where data is missing.
    /// </summary>
    private void LoadPreviousLevelStates(Hashtable savedHash)
    {
        m_PreviousLevelStates.Clear();

        if (savedHash == null || !savedHash.ContainsKey(PREV_LEVEL_STATE_KEY))
        {
            LoadDefaultPreviousLevelStates();
        }
        else
        {
            Hashtable prevLevelStateDictionaries = savedHash[PREV_LEVEL_STATE_KEY] as Hashtable;
            if (prevLevelStateDictionaries != null)
            {
                string characterIDStr = string.Empty;
                foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
                {
                    characterIDStr = characterId.ToString();
                    if (prevLevelStateDictionaries.ContainsKey(characterIDStr))
                    {
                        ArrayList arr = prevLevelStateDictionaries[characterIDStr] as ArrayList;
                        if (arr == null)
                        {
                            LoadDefaultPreviousLevelStates(characterId);
                        }
                        else
                        {
                            Dictionary<MapNode.eLevelType, List<LevelIcon.eLevelState>> previousStates = new Dictionary<MapNode.eLevelType, List<LevelIcon.eLevelState>>();

                            foreach (object o in arr)
                            {
                                // Splitting on '-' turns "GARAGE-LOCKED" into the parts "GARAGE"
                                // and "LOCKED".
                                string[] characterInfo = o.ToString().Split(new char[] { PREV_LEVEL_STATE_FORMAT[3] });
                                if (characterInfo.Length == 2)
                                {
                                    // Enum.Parse throws if a saved name is no longer a member of
                                    // the enum.
                                    MapNode.eLevelType type = (MapNode.eLevelType)System.Enum.Parse(typeof(MapNode.eLevelType), characterInfo[0]);
                                    LevelIcon.eLevelState state = (LevelIcon.eLevelState)System.Enum.Parse(typeof(LevelIcon.eLevelState), characterInfo[1]);

                                    if (!previousStates.ContainsKey(type))
                                    {
                                        previousStates.Add(type, new List<LevelIcon.eLevelState>());
                                    }

                                    previousStates[type].Add(state);
                                }
                                else
                                {
                                    // An entry that does not split into exactly two parts is
                                    // logged and skipped, and the remaining entries still load.
                                    Debug.LogError(o.ToString() + " is an invalid value for previous level state.");
                                }
                            }

                            m_PreviousLevelStates.Add(characterId, previousStates);
                        }
                    }
                    else
                    {
                        LoadDefaultPreviousLevelStates(characterId);
                    }
                }
            }
            else
            {
                LoadDefaultPreviousLevelStates();
            }
        }
    }

    private void LoadDefaultStarRanking()
    {
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            LoadDefaultStarRanking(characterId);
        }
    }

    /// <summary>
    /// Adds one zero per achievement in the character's levels category; with no such category the
    /// character gets no list.
    /// </summary>
    private void LoadDefaultStarRanking(eCharacterId characterId)
    {
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory))
        {
            for (int i = 0; i < m_Achievements[achievementCategory].Values.Count; ++i)
            {
                if (!m_LevelStarRankings.ContainsKey(characterId))
                {
                    m_LevelStarRankings.Add(characterId, new List<int>());
                }

                m_LevelStarRankings[characterId].Add(0);
            }
        }
    }

    private void LoadDefaultPreviousStarRanking()
    {
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            LoadDefaultPreviousStarRanking(characterId);
        }
    }

    /// <summary>
    /// Copies the current star count for each level, which requires m_LevelStarRankings to already
    /// hold a list of at least that length for the character.
    /// </summary>
    private void LoadDefaultPreviousStarRanking(eCharacterId characterId)
    {
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory))
        {
            for (int i = 0; i < m_Achievements[achievementCategory].Values.Count; ++i)
            {
                if (!m_PreviousLevelStarRankings.ContainsKey(characterId))
                {
                    m_PreviousLevelStarRankings.Add(characterId, new List<int>());
                }

                m_PreviousLevelStarRankings[characterId].Add(m_LevelStarRankings[characterId][i]);
            }
        }
    }

    private void LoadDefaultPreviousLevelStates()
    {
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            LoadDefaultPreviousLevelStates(characterId);
        }
    }

    /// <summary>
    /// Gives the character one LOCKED NORMAL state per level achievement plus
    /// NUMBER_OF_GARAGES_PER_MAP LOCKED GARAGE states; a 10-level category yields 10 NORMAL and 2
    /// GARAGE entries.
    /// </summary>
    private void LoadDefaultPreviousLevelStates(eCharacterId characterId)
    {
        string achievementCategory = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), LEVEL_CATEGORY_SUFFIX);
        if (m_Achievements.ContainsKey(achievementCategory))
        {
            for (int i = 0; i < m_Achievements[achievementCategory].Values.Count; ++i)
            {
                if(!m_PreviousLevelStates.ContainsKey(characterId))
                {
                    m_PreviousLevelStates.Add(characterId, new Dictionary<MapNode.eLevelType, List<LevelIcon.eLevelState>>());
                    m_PreviousLevelStates[characterId].Add(MapNode.eLevelType.NORMAL, new List<LevelIcon.eLevelState>());
                }

                m_PreviousLevelStates[characterId][MapNode.eLevelType.NORMAL].Add(LevelIcon.eLevelState.LOCKED);
            }

            // The garage loop indexes the character's entry, which exists only if the loop above
            // ran at least once, that is, if the levels category holds at least one achievement.
            for(int i=0; i<NUMBER_OF_GARAGES_PER_MAP; ++i)
            {
                if(!m_PreviousLevelStates[characterId].ContainsKey(MapNode.eLevelType.GARAGE))
                {
                    m_PreviousLevelStates[characterId].Add(MapNode.eLevelType.GARAGE, new List<LevelIcon.eLevelState>());
                }

                m_PreviousLevelStates[characterId][MapNode.eLevelType.GARAGE].Add(LevelIcon.eLevelState.LOCKED);
            }
        }
    }

    /// <summary>
    /// Pulls the saved crate section, if any, and passes it so each crate can restore its own saved
    /// fields by achievement name.
    /// </summary>
    private void LoadCrateRewards(Hashtable savedHashtable, JSONFile configFile)
    {
        Hashtable allCrateRewardsHashtable = null;

        if (savedHashtable != null)
        {
            if (savedHashtable.ContainsKey(CRATE_REWARDS_KEY))
            {
                allCrateRewardsHashtable = savedHashtable[CRATE_REWARDS_KEY] as Hashtable;
            }
        }

        LoadConfigRewardInfo<CrateRewardInfo>(ref m_CrateRewards, 
            configFile, 
            CRATE_CATEGORY_SUFFIX, 
            CRATE_ACHIEVEMENT_SUFFIX, 
            allCrateRewardsHashtable);
    }

    private void LoadChestRewards(Hashtable savedHashtable, JSONFile configFile)
    {
        Hashtable allChestRewardsHashtable = null;

        if (savedHashtable != null)
        {
            if (savedHashtable.ContainsKey(CHEST_REWARDS_KEY))
            {
                allChestRewardsHashtable = savedHashtable[CHEST_REWARDS_KEY] as Hashtable;
            }
        }

        LoadConfigRewardInfo<ChestRewardInfo>(ref m_ChestRewards, 
            configFile, 
            CHEST_CATEGORY_SUFFIX, 
            CHEST_ACHIEVEMENT_SUFFIX,
            allChestRewardsHashtable);

        // The index restarts at 0 unless the saved chest section holds a parsable value.
        m_NextChestCostIndex = 0;
        if (allChestRewardsHashtable != null && allChestRewardsHashtable.ContainsKey(NEXT_CHEST_COST_INDEX_KEY))
        {
            int.TryParse(allChestRewardsHashtable[NEXT_CHEST_COST_INDEX_KEY].ToString(), out m_NextChestCostIndex);
        }

        // get chest costs
        m_ChestCosts.Clear();

        // Chest costs come from ConfigurationManager rather than from the JSON file passed in.
        ArrayList chestCostArray = ConfigurationManager.Instance.GetObjectValue(CHEST_COST_KEY) as ArrayList;
        if (chestCostArray != null)
        {
            for (int i = 0; i < chestCostArray.Count; i++)
            {
                m_ChestCosts.Add(Convert.ToInt32(chestCostArray[i]));
            }
        }

        // update cost for all loaded chests
        foreach (eCharacterId characterID in m_ChestRewards.Keys)
        {
            foreach (ChestRewardInfo chestReward in m_ChestRewards[characterID])
            {
                // Only chests whose saved cost index falls inside the cost list get a cost; others
                // keep whatever Initialize gave them.
                if (chestReward.StarCostIndex >= 0 && chestReward.StarCostIndex < m_ChestCosts.Count)
                {
                    chestReward.SetChestCost(m_ChestCosts);
                }
            }
        }
    }

    private void LoadMonumentRewards(JSONFile configFile)
    {
        LoadConfigRewardInfo<MonumentRewardInfo>(ref m_MonumentRewards, 
            configFile, 
            MONUMENT_CATEGORY_SUFFIX, 
            MONUMENT_ACHIEVEMENT_SUFFIX);
    }

    /// <summary>
    /// Clears the target dictionary, then for each character that has a
    /// "{character}_{categorySuffix}" category pairs the n-th achievement
    /// "{character}_{achievementSuffix}_{n}" with the n-th configuration trigger.
    /// </summary>
    private void LoadConfigRewardInfo<T>(ref Dictionary<eCharacterId, List<T>> rewardInfoDict, 
        JSONFile configFile, 
        string categorySuffix, 
        string achievementSuffix, 
        Hashtable allRewardsHashtable = null) where T : RewardInfo, new()
    {
        rewardInfoDict.Clear();

        string configKey = string.Empty;
        string achievementKey = string.Empty;
        foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
        {
            configKey = string.Format(ACHIEVEMENT_CATEGORY_FORMAT, characterId.ToString(), categorySuffix);
            if (m_Achievements.ContainsKey(configKey))
            {
                List<RewardInfo.LevelTrigger> triggers = GetLevelTriggers(configFile, configKey, characterId);
                for (int i = 0; i < m_Achievements[configKey].Values.Count; ++i)
                {
                    // The character's list is created as soon as the category has achievements, so
                    // it can end up empty when no achievement matches a trigger.
                    if (!rewardInfoDict.ContainsKey(characterId))
                    {
                        rewardInfoDict.Add(characterId, new List<T>());
                    }

                    achievementKey = string.Format(ACHIEVEMENT_FORMAT, characterId.ToString(), achievementSuffix, (i + 1).ToString());

                    // A reward is built only when its numbered achievement exists and a trigger
                    // exists at the same position; with 5 achievements and 3 triggers, only
                    // numbers 1 to 3 get infos.
                    if (m_Achievements[configKey].ContainsKey(achievementKey) && triggers.Count > i)
                    {
                        Achievement achievement = m_Achievements[configKey][achievementKey];
                        if (achievement != null)
                        {
                            Hashtable rewardHashtable = new Hashtable();
                            // Saved data is looked up by achievement name; without a match the
                            // reward is initialized with an empty table.
                            if (allRewardsHashtable != null && allRewardsHashtable.ContainsKey(achievement.Name))
                            {
                                rewardHashtable = allRewardsHashtable[achievement.Name] as Hashtable;
                            }

                            T newRewardInfo = new T();
                            newRewardInfo.Initialize(triggers[i], achievement, characterId, rewardHashtable);
                            rewardInfoDict[characterId].Add(newRewardInfo);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the configuration array stored under the category key and turns each entry into a
    /// LevelTrigger.
    /// </summary>
    private List<RewardInfo.LevelTrigger> GetLevelTriggers(JSONFile configs, 
        string configKey, 
        eCharacterId characterId)
    {
        List<RewardInfo.LevelTrigger> triggers = new List<RewardInfo.LevelTrigger>();

        if (configs.ContainsKey(configKey))
        {
            ArrayList triggerArray = configs.GetObjectValue(configKey) as ArrayList;
            if (triggerArray != null)
            {
                string[] triggerList = null;
                for (int i = 0; i < triggerArray.Count; ++i)
                {
                    RewardInfo.LevelTrigger newTrigger = null;
                    // An entry "5" gives a trigger with both values 5, "5:7" gives 5 and 7, and
                    // any entry with more colons is skipped; non-numeric parts make
                    // Convert.ToInt32 throw.
                    triggerList = triggerArray[i].ToString().Split(':');
                    if(triggerList.Length == 1)
                    {
                        // level (one speed)
                        newTrigger = new RewardInfo.LevelTrigger(Convert.ToInt32(triggerList[0]), Convert.ToInt32(triggerList[0]));
                    }
                    else if(triggerList.Length == 2)
                    {
                        // level (page speed)
                        newTrigger = new RewardInfo.LevelTrigger(Convert.ToInt32(triggerList[0]), Convert.ToInt32(triggerList[1]));
                    }

                    if (newTrigger != null)
                    {
                        triggers.Add(newTrigger);
                    }
                }
            }
        }

        return triggers;
    }

    /// <summary>
    /// A character with no list counts as having unlocked all rewards.
    /// </summary>
    private bool HasUnlockedAllRewards<T>(eCharacterId characterId, Dictionary<eCharacterId, List<T>> characterRewardInfos) where T:RewardInfo
    {
        if (characterRewardInfos.ContainsKey(characterId))
        {
            return HasUnlockedAllRewards<T>(characterRewardInfos[characterId]);
        }

        return true;
    }

    /// <summary>
    /// True for an empty list; false as soon as one reward's achievement is not completed.
    /// </summary>
    private bool HasUnlockedAllRewards<T>(List<T> rewardInfos) where T : RewardInfo
    {
        foreach (RewardInfo rewardInfo in rewardInfos)
        {
            if (!rewardInfo.Achievement.IsCompleted)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns -1 when the character has no list.
    /// </summary>
    private int GetNextRewardIndex<T>(eCharacterId characterId, Dictionary<eCharacterId, List<T>> characterRewardInfos) where T : RewardInfo
    {
        if (characterRewardInfos.ContainsKey(characterId))
        {
            return GetNextRewardIndex<T>(characterRewardInfos[characterId]);
        }

        return -1;
    }

    /// <summary>
    /// List.FindIndex returns -1 when every achievement is completed.
    /// </summary>
    private int GetNextRewardIndex<T>(List<T> characterRewardInfos) where T : RewardInfo
    {
        return characterRewardInfos.FindIndex(x => !x.Achievement.IsCompleted);
    }

    private void UnlockNextReward<T>(eCharacterId characterId, Dictionary<eCharacterId, List<T>> characterRewardInfos) where T : RewardInfo
    {
        if (characterRewardInfos.ContainsKey(characterId))
        {
            UnlockNextReward(characterRewardInfos[characterId]);
        }
    }

    /// <summary>
    /// The break limits the call to a single reward, the earliest incomplete one in list order.
    /// </summary>
    private void UnlockNextReward<T>(List<T> characterRewardInfos) where T : RewardInfo
    {
        foreach (T rewardInfo in characterRewardInfos)
        {
            if (!rewardInfo.Achievement.IsCompleted)
            {
                rewardInfo.Achievement.IsCompleted = true;
                break;
            }
        }
    }

    /// <summary>
    /// Characters whose saved value is not an array get no entry; SaveDialogueCutscene creates one
    /// later if needed.
    /// </summary>
    private void LoadPlayedDialogueCutscenes(Hashtable saveHash)
    {
        m_DialogueCutscenesPlayed.Clear();

        if (saveHash != null && saveHash.ContainsKey(DIALOGUE_CUTSCENE_KEY))
        {
            Hashtable dialogueHashes = saveHash[DIALOGUE_CUTSCENE_KEY] as Hashtable;
            string characterIDStr = string.Empty;
            foreach (eCharacterId characterId in eCharacterId.STRAWBERRY.Values)
            {
                characterIDStr = characterId.ToString();
                if (dialogueHashes.ContainsKey(characterIDStr))
                {
                    ArrayList cutscenesArray = dialogueHashes[characterIDStr] as ArrayList;
                    if (cutscenesArray != null)
                    {
                        List<string> cutscenes = new List<string>();

                        foreach (object o in cutscenesArray)
                        {
                            cutscenes.Add(o.ToString());
                        }

                        m_DialogueCutscenesPlayed.Add(characterId, cutscenes);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each saved pack entry is converted with ToString, and anything other than an array leaves
    /// the list empty.
    /// </summary>
    private void LoadPacksToRevealInCreativityLab(Hashtable saveHash)
    {
        m_PacksRevealedInCreativityLab.Clear();

        if (saveHash != null && saveHash.ContainsKey(PACKS_TO_REVEAL_IN_CREATIVITY_LAB_KEY))
        {
            ArrayList packArray = saveHash[PACKS_TO_REVEAL_IN_CREATIVITY_LAB_KEY] as ArrayList;
            if (packArray != null)
            {
                foreach (object o in packArray)
                {
                    m_PacksRevealedInCreativityLab.Add(o.ToString());
                }
            }
        }
    }
    #endregion

    public static bool m_UseEncryptionSaving = true;
}
