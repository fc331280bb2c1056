/*
 * Builds chest reward objects by loading one prefab through the Loader under m_LoaderKey and
 * cloning it for each further reward name. The first reward gets the loaded object itself, and
 * every later one gets a copy under the same parent. The base class then sets up each object with
 * its reward name and the Chest reward type.
 */
using System;
using ResourceAssetLoader;
using UnityEngine;
using System.Collections.Generic;

public class ChestPopupAssetManager : RewardPopupAssetManager
{
    public const string CHEST_REWARD_TYPE = "Chest";

    protected override string RewardType 
    { 
        get
        {
            return CHEST_REWARD_TYPE;
        }
    }

    /// <summary>
    /// Must match a key in the Loader's m_AssetPathList; otherwise nothing is loaded.
    /// </summary>
    [SerializeField] 
    private string m_LoaderKey = string.Empty;

    private GameObject m_RewardObjectTemplate;


    protected override void PopulateRewardObjects(List<string> rewardNames)
    {
        base.PopulateRewardObjects(rewardNames);

        foreach (string rewardName in rewardNames)
        {
            GameObject rewardObject = GetRewardObject();
            // The first call sets up the template itself, and later clones are copied from it, so
            // each clone is re-initialized here with its own name.
            SetupGameObjectAssets(rewardObject, rewardName);
            m_RewardObjects.Add(rewardObject);
        }
    }

    public GameObject GetRewardObject()
    {
        if (m_RewardObjectTemplate == null)
        {
            // Only need to load 1 prefab, we'll be duplicating it
            if (Loader != null && 
                Loader.m_AssetPathList.FindIndex(
                    delegate (sAssetKeyValuePair x)
                {
                    return x.key.CompareTo(m_LoaderKey) == 0;
                }) >= 0)
            {
                m_RewardObjectTemplate = Loader.LoadAndAssignAssetAsChildren(m_LoaderKey, Loader.transform, true, false, false);
            }
        }
        else
        {
            // Clone it
            GameObject rewardCopy = Instantiate<GameObject>(m_RewardObjectTemplate);
            rewardCopy.name = m_RewardObjectTemplate.name;
            rewardCopy.transform.parent = m_RewardObjectTemplate.transform.parent;
            rewardCopy.SetActive(true);
            return rewardCopy;
        }

        m_RewardObjectTemplate.SetActive(true);
        return m_RewardObjectTemplate;
    }
}
