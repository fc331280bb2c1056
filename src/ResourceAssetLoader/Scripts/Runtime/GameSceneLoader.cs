/*
 * Loads an asset under this object. It builds a key from the level definition, asks the required
 * Loader component to place the asset as children, then initializes each nested GameSceneLoader
 * with the same definition. The key is the character's asset name, then the item id, then a suffix
 * chosen by m_Dependency. m_IsInitialized makes each loader run at most once.
 */
using UnityEngine;
using System;
using TelraTia.Extensions;

[RequireComponent( typeof( ResourceAssetLoader.Loader ) )]
public class GameSceneLoader : MonoBehaviour
{
    #region Constants

    public enum eLoaderDependency
    {
        NONE,
        SPECIAL_EVENT,
        TRUCK_UPGRADE
    }

    private const string SPECIAL_EVENT_LEVEL_IDENTIFIER = "SpecialEvent";
    private const string STARTER_TRUCK_IDENTIFIER = "Starter";
    private const string UPGRADED_TRUCK_IDENTIFIER = "Upgraded";

    #endregion // Constants

    #region Inspector Variables

    [SerializeField] protected eLoaderDependency m_Dependency; // The level states which this item is allowed to be placed.
    [SerializeField] protected bool m_IsCharacterDependent = true; // Dependent on character.  Should be file naming convention?
    [SerializeField] protected bool m_ResetTransform;  // When instantiated should the transform be reset?
    [SerializeField] protected string m_ItemId = String.Empty;

    #endregion // Inspector Variables


    #region Member Variables

    protected bool m_IsInitialized;

    private ResourceAssetLoader.Loader m_Loader;

    #endregion // Member Variables


    protected ResourceAssetLoader.Loader Loader
    {
        // Fetched on first use and then cached.
        get { 
            if( m_Loader == null )
            {
                m_Loader = GetComponent<ResourceAssetLoader.Loader>();
            }
            return m_Loader;
        }
    }


    #region Public Functions

    public virtual void Initialize( LevelDefinition levelDefinition )
    {
        if( !m_IsInitialized )
        {
            // Set before loading, so a failed or empty key is not tried again and the re-entrant
            // call from TriggerAllChildLoaders returns at once.
            m_IsInitialized = true;

            string loadKey = GetLoaderKey( levelDefinition );
            if( !string.IsNullOrEmpty( loadKey ) )
            {
                Loader.LoadAndAssignAssetAsChildren( loadKey, transform, m_ResetTransform );
                // GetComponentsInChildren also returns this component; the flag makes that call do
                // nothing, and nested loaders go on to initialize their own children.
                TriggerAllChildLoaders( levelDefinition );
            }
            else
            {
                Debug.LogError( gameObject.name + " loader could not load asset." );
            }
        }
    }

    #endregion // Public Functions


    #region Private/Protected Functions

    protected string GetLoaderKey( LevelDefinition levelDefinition )
    {
        // With m_IsCharacterDependent off and item id "Sign", SPECIAL_EVENT gives
        // "Sign_SpecialEvent" on a special-event level and "Sign" otherwise; TRUCK_UPGRADE on a
        // starter truck gives "Sign_Starter".
        string loaderKey = String.Empty;

        // Add Character Name
        if( m_IsCharacterDependent  )
        {
            // The character name and an underscore come first, so a character-dependent item
            // "Cone" reads "<name>_Cone".
            loaderKey += levelDefinition.CharacterId.ToString().EnumToAssetName() + "_";
        }

        // Add Item Id
        loaderKey += m_ItemId;

        // Other end checks - Special Events, Truck Upgrades
        switch( m_Dependency )
        {
            // Reads LevelData, which LevelDefinition keeps non-null once its level data has been
            // retrieved.
            case eLoaderDependency.SPECIAL_EVENT:
            {
                // Add name of special event
                if( levelDefinition.LevelData.IsSpecialEvent )
                {
                    loaderKey += "_" + SPECIAL_EVENT_LEVEL_IDENTIFIER;
                }
                break;
            }
            case eLoaderDependency.TRUCK_UPGRADE:
            {
                // Add name of Truck state
                loaderKey += "_" + ( levelDefinition.IsTruckUpgraded ? UPGRADED_TRUCK_IDENTIFIER : STARTER_TRUCK_IDENTIFIER );
                break;
            }
            // NONE adds no suffix.
            default:
            break;
        }

        return loaderKey;
    }

    protected void TriggerAllChildLoaders( LevelDefinition levelDefinition  )
    {
        GameSceneLoader[] sceneLoaders = GetComponentsInChildren<GameSceneLoader>();
        foreach( GameSceneLoader sceneLoader in sceneLoaders )
        {
            sceneLoader.Initialize( levelDefinition );
        }
    }

    #endregion // Private/Protected Functions
}
