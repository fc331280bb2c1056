/*
 * Builds the reward objects shown in the crate reward popup. A reward name that is a known food
 * item id is routed by its food type to a serialized per-type entry. That entry loads its template
 * through the popup's loader once and hands out copies afterwards. Any other name is looked up in
 * the loader under a key formatted from the crate reward type and the name. Each object found is
 * added to the reward list and set up with its assets, and a warning is logged for any name that
 * yields nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CratePopupAssetManager : RewardPopupAssetManager
{
    #region Type Defs

    [System.Serializable]
    public class FoodTypeSpecificRewardObject
    {
        [SerializeField]
        [TypeSafeEnum(typeof(eFoodItemType))]
        private string m_FoodItemType = default(string);

        private GameObject m_RewardObjectTemplate = default(GameObject);

        [SerializeField]
        private string m_LoaderKey = string.Empty;

        public eFoodItemType FoodItemType
        {
            get
            {
                return (eFoodItemType)m_FoodItemType;
            }
        }

        #region Public Methods 

        /// <summary>
        /// The first successful call loads the template under the loader's transform and returns
        /// the template itself, activated. Later calls return an activated clone that shares the
        /// template's name and parent. If the loader is null or lacks the key, null is returned and
        /// the next call tries to load again.
        /// </summary>
        public GameObject GetRewardObject(ResourceAssetLoader.Loader loader)
        {
            if(m_RewardObjectTemplate == null)
            {
                if(loader != null && loader.m_AssetPathList.FindIndex(x => x.key.CompareTo(m_LoaderKey) == 0) >= 0)
                {
                    m_RewardObjectTemplate = loader.LoadAndAssignAssetAsChildren(m_LoaderKey, loader.transform, true, false, false);
                }
            }
            else
            {
                GameObject instance = GameObject.Instantiate(m_RewardObjectTemplate) as GameObject;
                instance.name = m_RewardObjectTemplate.name;
                instance.transform.parent = m_RewardObjectTemplate.transform.parent;
                instance.SetActive(true);
                return instance;
            }

            if(m_RewardObjectTemplate != null)
            {
                m_RewardObjectTemplate.SetActive(true);
            }
            return m_RewardObjectTemplate;
        }

        #endregion
    }

    #endregion

    #region Const

    //Name of reward type
    public const string CRATE_REWARD_TYPE = "Crate";

    #endregion

    #region Serialized

    [SerializeField]
    protected List<FoodTypeSpecificRewardObject> m_FoodTypeRewardObjects = new List<FoodTypeSpecificRewardObject>(); 

    #endregion

    #region Propeties

    protected override string RewardType { get { return CRATE_REWARD_TYPE; } }

    #endregion

    #region Public Methods 

    protected override void PopulateRewardObjects(List<string> rewardNames)
    {
        base.PopulateRewardObjects(rewardNames);
        
        foreach(string rewardName in rewardNames)
		{
            // Two rewards of the same food type share one entry, so the first gets the loaded
            // template and the second gets a clone of it.
            eFoodItemId foodItemId = eFoodItemId.SafeCast(rewardName);
            GameObject goTemplate = null;
            string loaderKey = string.Empty;
            
            //Check if known id (then it should be food reward)
            if(eFoodItemId.GET_TYPE.ContainsKey(foodItemId))
            {
                eFoodItemType foodItemType = eFoodItemId.GET_TYPE[foodItemId];
                FoodTypeSpecificRewardObject goInfo = m_FoodTypeRewardObjects.Find(x => x.FoodItemType == foodItemType);
				if(goInfo != null)
				{
					goTemplate = goInfo.GetRewardObject(Loader);
				}
				else
				{
					Debug.LogWarning("No template object exists for item of type " + (string)foodItemType);
				}
            }
            //Otherwise retrieve from loader based on a pre-defined key naming convention
            else
            {
                loaderKey = string.Format(REWARD_LOADER_KEY, CRATE_REWARD_TYPE, (string)rewardName);

                if(Loader.m_AssetPathList.FindIndex(x => x.key.CompareTo(loaderKey) == 0) >= 0)
                {
                    goTemplate = Loader.LoadAndAssignAssetAsChildren(loaderKey, Loader.transform, true, false, false);
                }
            }

			// On the food path loaderKey stays empty, so this warning shows an empty key.
			if(goTemplate == null)
			{
				Debug.LogWarning("There is no FoodItemType defined for reward " + rewardName + ",\nnor is there an asset in the loader with key '" + loaderKey + "'.");
			}
			else
			{
                m_RewardObjects.Add(goTemplate);
				
                SetupGameObjectAssets(goTemplate, rewardName);
			}
		}
    }

    #endregion
}
