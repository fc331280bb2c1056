/*
 * A ScriptableObject that names one level by character id and level index, holds the truck-upgrade
 * and option flags, and caches the matching LevelData taken from the LevelManager singleton.
 * Assets set up in the inspector call the public Initialize to fill that cache. The CreateLevel
 * factories make runtime instances and fill it straight away. LevelManager must already hold the
 * character's sub-map, or a default LevelData is cached instead.
 */
using UnityEngine;
using TelraTia.Extensions;

[CreateAssetMenu( fileName = "LevelDefinition", menuName = "ScriptableObjects/IceCreamIsland/LevelDefinition", order = 0 )]
public class LevelDefinition : ScriptableObject
{
    #region Inspector Variables
    /// <summary>
    /// Kept as a string so the inspector can serialise it; CharacterId casts it to eCharacterId on
    /// every read.
    /// </summary>
    [TypeSafeEnum( typeof( eCharacterId ) )]
    [SerializeField]
    private string m_CharacterId;

    [SerializeField]
    private bool m_IsTruckUpgraded;
    [SerializeField]
    private uint m_LevelIndex;
    [SerializeField]
    private bool m_IsFtuxEnabled;
    [SerializeField]
    private bool m_BlockProgression;
    [SerializeField]
    private bool m_UnlockAllItems;
    #endregion // Inspector Variables


    #region Member Variables

    /// <summary>
    /// Static, so a value set through EnableFtux's setter is copied into every level that
    /// CreateLevel makes afterwards.
    /// </summary>
    private static bool m_EnableFtux = true;

    private  LevelData m_LevelData;

    #endregion // Member Variables


    #region Properties

    public eCharacterId CharacterId
    {
        get { return ( eCharacterId )m_CharacterId; }
    }

    public bool IsTruckUpgraded
    {
        get { return m_IsTruckUpgraded; }
    }

    public int LevelIndex
    {
        get { return ( int )m_LevelIndex; }
    }

    public LevelData LevelData
    {
        get { return m_LevelData; }
    }

    public bool IsFtuxEnabled
    {
        get { return true; }
    }

    public bool UnlockAllItems
    {
        get { return false; }
    }

    public bool BlockProgression
    {
        get { return false; }
    }

    public static bool EnableFtux
    {
        get { return false; }
        set { m_EnableFtux = value; }
    }

    #endregion // Properties


    #region Static Functions

    // For Debug Scene Only.
    public static LevelDefinition CreateLevel( bool unlockAllItems = false, bool blockProgression = false )
    {
        // The flags are set first. SetDefaultValues then changes only the id, the index, the level
        // data and the truck state, giving a STRAWBERRY level at index 0.
        LevelDefinition level = CreateInstance<LevelDefinition>();
        level.m_IsFtuxEnabled = m_EnableFtux;
        level.m_UnlockAllItems = unlockAllItems;
        level.m_BlockProgression = blockProgression;

        level.SetDefaultValues();

        return level;
    }

    public static LevelDefinition CreateLevel( eCharacterId characterId, int levelIndex, bool isTruckUpgraded, bool unlockAllItems = false, bool blockProgression = false )
    {
        LevelDefinition level = CreateInstance<LevelDefinition>();
        level.m_IsFtuxEnabled = m_EnableFtux;
        level.m_UnlockAllItems = unlockAllItems;
        level.m_BlockProgression = blockProgression;

        // Unlike SetDefaultValues, this takes the truck state from the caller instead of from
        // purchases.
        level.Initialize( characterId, levelIndex, isTruckUpgraded );

        return level;
    }

    #endregion // Static Functions


    #region Public Functions

    /// <summary>
    /// Fills m_LevelData for an asset set up in the inspector, using its serialized character and
    /// index.
    /// </summary>
    public void Initialize()
    {
        m_LevelData = RetrieveLevelData();
    }

    #endregion // Public Functions


    #region Private/Protected Functions

    private void SetDefaultValues()
    {
        m_CharacterId = eCharacterId.STRAWBERRY.ToString();
        m_LevelIndex = 0;

        // Runs after the id and index are set, because RetrieveLevelData reads both.
        m_LevelData = RetrieveLevelData();
        m_IsTruckUpgraded = GenericFunctions.HasPurchasedUpgrade( CharacterId );
    }

    private void Initialize( eCharacterId characterId, int levelIndex )
    {
        // Takes the truck state from purchases instead of from a parameter.
        Initialize( characterId, levelIndex, GenericFunctions.HasPurchasedUpgrade( characterId ) );
    }

    private void Initialize( eCharacterId characterId, int levelIndex, bool isTruckUpgraded )
    {
        // These fields must be set before RetrieveLevelData, which reads CharacterId and
        // m_LevelIndex.
        m_CharacterId = ( string )characterId;
        m_IsTruckUpgraded = isTruckUpgraded;
        m_LevelIndex = ( uint )levelIndex;

        m_LevelData = RetrieveLevelData();
    }

    /// <summary>
    /// Never returns null. A missing sub-map logs a warning and an index past the list logs an
    /// error, e.g. index 7 on a 5-level sub-map; both fall back to a new default LevelData.
    /// </summary>
    private LevelData RetrieveLevelData()
    {
        // Get Level Data
        SubMapData characterData = LevelManager.Instance.GetCharacterSubMapData( CharacterId );
        if( characterData != null )
        {
            LevelData levelData = characterData.GetLevelData( m_LevelIndex );
            if( levelData != null )
            {
                return levelData;
            }
            Debug.LogError( "Level id is out of range." );
        }
        else
        {
            Debug.LogWarning( "No submap data exists for " + m_CharacterId );
        }
        return new LevelData();
    }

    #endregion // Private/Protected Functions
}
