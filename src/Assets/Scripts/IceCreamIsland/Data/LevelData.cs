/*
 * Turns parsed level configuration into objects. SubMapData takes an ArrayList with one entry per
 * level and builds a LevelData for each. Each LevelData reads its fields from a Hashtable and
 * builds CustomerWave objects from its "waves" list. A bad value does not throw. Instead it is
 * added as an error to that object's ValidationInfo, and each ValidationInfo property merges a
 * node's own errors with its children's. The validationDetails text grows on the way down, first
 * the character id and then the level id, so each error says where it came from.
 */
using System;
using System.Collections;

#region LevelData
public class LevelData
{
    #region Constants
    const string LEVEL_ID_KEY = "Level ID";
    const string THREE_STAR_KEY = "3 STARS";
    const string SPECIAL_EVENT_KEY = "SPECIAL EVENT";
    const string WAVE_KEY = "waves";
    #endregion // Constants

    #region Private Variables
    private eCharacterId m_CharacterId;
    private string m_LevelId = "None";
    private float m_MaxStarThreshold = 50.0f;
    private bool m_IsSpecialEvent = false;

    /// <summary>
    /// Stays null when the table has no "waves" entry or that entry is not an ArrayList;
    /// ValidationInfo checks for this.
    /// </summary>
    private CustomerWave[] m_CustomerWaves;

    private ValidationInfo m_ValidationInfo = new ValidationInfo();
    #endregion // Private Variables


    #region Constructors
    /// <summary>
    /// Leaves every field at its default: LevelId "None", a 50 threshold, not a special event and
    /// no waves. RetrieveLevelData in LevelDefinition returns one of these when no configured level
    /// is found.
    /// </summary>
    public LevelData()
    {
    }

    public LevelData( eCharacterId characterId, object serialization, string validationDetails )
    {
        m_CharacterId = characterId;
        m_ValidationInfo.Clear();
        Deserialize( serialization, validationDetails );
    }
    #endregion // Constructors


    #region Properties
    public eCharacterId CharacterId
    {
        get { return m_CharacterId; }
    }

    public string LevelId
    {
        get { return m_LevelId; }
    }

    public float MaxStarThreshold
    {
        get { return m_MaxStarThreshold; }
    }

    public bool IsSpecialEvent
    {
        get { return m_IsSpecialEvent; }
    }

    public CustomerWave[] CustomerWaves
    {
        get { return m_CustomerWaves; }
    }

    public ValidationInfo ValidationInfo
    {
        // Builds a fresh object on every read, merging this level's own errors with those of each
        // wave, so nothing piles up across reads.
        get
        {
            ValidationInfo validationInfo = new ValidationInfo();
            validationInfo.Merge( m_ValidationInfo );
            if( m_CustomerWaves != null )
            {
                foreach( CustomerWave wave in m_CustomerWaves )
                {
                    validationInfo.Merge( wave.ValidationInfo );
                }
            }
            return validationInfo;
        }
    }
    #endregion // Properties

    #region Private Functions
    private void Deserialize( object serialization, string validationDetails )
    {
        if( serialization is Hashtable )
        {
            Hashtable table = serialization as Hashtable;
            if( table.ContainsKey( LEVEL_ID_KEY ) )
            {
                // A missing "Level ID" key keeps "None"; an empty value is stored as it is and
                // also reported.
                m_LevelId = table[LEVEL_ID_KEY].ToString();
                if( string.IsNullOrEmpty( m_LevelId ) )
                {
                    m_ValidationInfo.AddError( "LevelData" + validationDetails + ": Could not parse value for \"Level ID\"" );
                }
            }

            // A missing key keeps the 50 default. float.TryParse writes 0 on failure, so a value
            // such as "abc" leaves the threshold at 0, not 50, along with the error.
            if( table.ContainsKey( THREE_STAR_KEY ) && !float.TryParse( table[THREE_STAR_KEY].ToString(), out m_MaxStarThreshold ) )
            {
				m_ValidationInfo.AddError( "LevelData" + validationDetails + ": Could not parse value for \"3 STARS\"" );
            }
            
            // A missing key keeps false. An unparsable value sets false and adds an error, because
            // Boolean.TryParse accepts only true/false text (case ignored), so "1" fails.
            if( table.ContainsKey( SPECIAL_EVENT_KEY ) && !Boolean.TryParse( table[SPECIAL_EVENT_KEY].ToString(), out m_IsSpecialEvent ) )
            {
				m_ValidationInfo.AddError( "LevelData" + validationDetails + ": Could not parse value for \"SPECIAL EVENT\"" );
            }

            if( table.ContainsKey( WAVE_KEY ) )
            {
                if( table[WAVE_KEY] is ArrayList )
                {
                    ArrayList waveList = table[WAVE_KEY] as ArrayList;
                    m_CustomerWaves = new CustomerWave[waveList.Count];

                    // Level ID is parsed before the waves so it can go into this text. With
                    // validationDetails ", characterId = X" and level id "4", this gives ",
                    // characterId = X, levelId = 4".
                    string waveDetails = string.Format( "{0}, levelId = {1}", validationDetails, m_LevelId );
                    for( int i = 0; i < waveList.Count; i++ )
                    {
                        m_CustomerWaves[i] = new CustomerWave( waveList[i], waveDetails );
                    }
                }
            }
        }
    }
    #endregion // Private Functions
}
#endregion // LevelData


#region SubMapData
public class SubMapData
{
    #region Private Variables
    private eCharacterId m_CharacterId;
    private LevelData[] m_Levels;

    private ValidationInfo m_ValidationInfo = new ValidationInfo();
    #endregion // Private Variables


    #region Constructors
    public SubMapData(eCharacterId characterId, object serialization)
    {
        m_CharacterId = characterId;
        m_ValidationInfo.Clear();
        Deserialize( serialization );
    }
    #endregion // Constructors


    #region Properties
    public LevelData[] Levels
    {
        get { return m_Levels; }
    }

    public ValidationInfo ValidationInfo
    {
        get
        {
            // Same merge as LevelData: a new object each read, holding this sub-map's errors plus
            // every level's.
            ValidationInfo validationInfo = new ValidationInfo();
            validationInfo.Merge( m_ValidationInfo );
            if (m_Levels != null )
            {
                foreach( LevelData level in m_Levels )
                {
                    validationInfo.Merge( level.ValidationInfo );
                }
            }
            return validationInfo;
        }
    }

    public eCharacterId CharacterId
    {
        get { return m_CharacterId; }
    }
    #endregion // Properties


    #region Public Functions
    /// <summary>
    /// The index is the level's position in the list, not its "Level ID". Returns null when there
    /// is no list or the index is past the end, e.g. index 5 on a 5-level list.
    /// </summary>
    public LevelData GetLevelData( uint levelId )
    {
        if( m_Levels != null && ( levelId >= 0 ) && ( levelId < m_Levels.Length ) )
        {
            return m_Levels[levelId];
        }
        return null;
    }
    #endregion // Public Functions


    #region Private Functions
    private void Deserialize( object serialization )
    {
        // Anything other than an ArrayList leaves m_Levels null, so GetLevelData then returns null
        // for every index.
        if( serialization is ArrayList )
        {
            ArrayList map = serialization as ArrayList;
            m_Levels = new LevelData[map.Count];

            // Built once and shared by every level so their errors carry the character id.
            string validationDetails = string.Format( ", characterId = {0}", ( string )m_CharacterId );
            for( int i = 0; i < map.Count; i++ )
			{
                m_Levels[i] = new LevelData( m_CharacterId, map[i], validationDetails );
            }
        }
    }
    #endregion // Private Functions
}
#endregion // SubMapData
