/*
 * Provides the per-character list of reward popup objects, built on the first GetRewardObjects
 * call and reused after that. Subclasses fill the list in PopulateRewardObjects.
 * SetupGameObjectAssets then initializes every reward asset and ice cream container component
 * under each object.
 */
using System.Collections.Generic;
using TelraTia.Extensions;
using ResourceAssetLoader;
using UnityEngine;

[RequireComponent(typeof(Loader))]
public class RewardPopupAssetManager : MonoBehaviour 
{
    public const string SUPPLY_DROP_REWARD_TYPE = "SupplyDrop";

    protected const string REWARD_LOADER_KEY = "{0}Reward_{1}";

    protected List<GameObject> m_RewardObjects = null;

    protected string m_CharacterName = string.Empty;

    private Loader m_Loader = null;
    protected virtual string RewardType 
    { 
        get
        {
            return SUPPLY_DROP_REWARD_TYPE;
        }
    }
    protected Loader Loader
    {
        get
        {
            if (m_Loader == null)
            {
                m_Loader = GetComponent<Loader>();
            }
            return m_Loader;
        }
    }

    /// <summary>
    /// Later calls return the cached list and ignore both arguments, even for a different character
    /// or different reward names.
    /// </summary>
    public List<GameObject> GetRewardObjects(eCharacterId characterId, List<string> rewardNames)
    {
        if (m_RewardObjects == null)
        {
            // Set before PopulateRewardObjects because SetupGameObjectAssets reads
            // m_CharacterName.
            m_CharacterName = characterId.ToString().EnumToAssetName();
            m_RewardObjects = new List<GameObject>();
            PopulateRewardObjects(rewardNames);
        }
        return m_RewardObjects;
    }

    /// <summary>
    /// The base version adds nothing, so this class on its own returns an empty list.
    /// </summary>
    protected virtual void PopulateRewardObjects(List<string> rewardNames) { }

    protected void SetupGameObjectAssets(GameObject rewardObject, string rewardName)
    {
        // GetComponentsInChildren includes the object itself but skips inactive children.
        RewardPopupAssetSetup[] rewardAssetSetups = rewardObject.GetComponentsInChildren<RewardPopupAssetSetup>();
        for (int i = 0; i < rewardAssetSetups.Length; ++i)
        {
            rewardAssetSetups[i].Initialize(m_CharacterName, RewardType, rewardName);
        }
        IceCreamContainerAssetSetUp[] iceCreamContainerAssetSetUp = rewardObject.GetComponentsInChildren<IceCreamContainerAssetSetUp>();
        for (int i = 0; i < iceCreamContainerAssetSetUp.Length; ++i)
        {
            iceCreamContainerAssetSetUp[i].Initialize(m_CharacterName);
        }
    }
}
