/*
 * A lazily created singleton that holds one SubMapData per character. Initialize builds each entry
 * from the JSON file the data server client returns for that character and passes
 * DataServerCallback, which can later replace a character's entry from a server response.
 * LoadImmediate instead reads local JSON files into a separate dictionary and leaves the singleton
 * alone. Kill drops the instance, so the next Instance read starts with an empty map.
 */
using System;
using System.Collections.Generic;
using TelraTia.JsonUtilities;

public class LevelManager
{
    #region Private Variables

    private static LevelManager m_Instance;

    private Dictionary<eCharacterId, SubMapData> m_SubMaps = new Dictionary<eCharacterId, SubMapData>();
    private ValidationInfo m_ValidationInfo = new ValidationInfo();
    #endregion // Private Variables


    #region Constructors
    private LevelManager()
    {
    }
    #endregion // Constructors


    #region Properties
    public static LevelManager Instance
    {
        get
        {
            if( m_Instance == null )
            {
                m_Instance = new LevelManager();
            }
            return m_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    public ValidationInfo ValidationInfo
    {
        get
        {
            // The same object is cleared and refilled on every read, so a reference kept from an
            // earlier read changes on the next one.
            m_ValidationInfo.Clear();
            foreach (SubMapData submap in m_SubMaps.Values)
            {
                m_ValidationInfo.Merge( submap.ValidationInfo );
            }
            return m_ValidationInfo;
        }
    }
    #endregion // Properties


    #region Public Functions

    public static void Kill()
    {
        if( m_Instance != null )
        {
            m_Instance = null;
        }
    }

    /// <summary>
    /// Initializes the manager and loads and keeps the level data.
    /// </summary>
    public void Initialize()
    {
        // New Format: Create a level for every character
        m_SubMaps.Clear();
        // The map is cleared first because Add throws for a character already present. Load uses
        // up and destroys each file right away.
        foreach( var character in eCharacterId.STRAWBERRY.Values )
        {
            JSONFile file = DataServerClient.Instance.GetJSONFileForKey( character.ToString(), DataServerCallback );
            m_SubMaps.Add( character, Load( character, file ) );
        }
    }

    public static Dictionary<eCharacterId, SubMapData> LoadImmediate()
    {
        // New Format: Create a level for every character
        Dictionary<eCharacterId, SubMapData> maps = new Dictionary<eCharacterId, SubMapData>();
        foreach( eCharacterId character in eCharacterId.STRAWBERRY.Values )
        {
            JSONFile file = JSONFile.CreateInstance<JSONFile>();
            // The JSONFile helper builds the local path from the character key.
            string path = JSONFile.DefaultPathWithKey( character.ToString(), true );
            file.Initialize( path );
            maps.Add( character, Load( character, file ) );
        }
        return maps;
    }

    public SubMapData GetCharacterSubMapData( eCharacterId characterId )
    {
        // Returns null for a character with no entry, e.g. before Initialize runs or after Kill.
        if( m_SubMaps.ContainsKey( characterId ) )
        {
            return m_SubMaps[characterId];
        }
        return null;
    }
    
    private static SubMapData Load( eCharacterId characterId, JSONFile jsonFile )
    {
        // Reads the value stored under the character's name. When it is absent the null default is
        // passed on, and SubMapData is left with no levels.
        SubMapData data = new SubMapData( characterId, jsonFile.GetObjectValue( characterId.ToString(), null ) );
        // The file is destroyed here, so callers must not use it after Load returns.
        UnityEngine.Object.DestroyImmediate( jsonFile );
        return data;
    }

    #endregion // Public Functions

    private void DataServerCallback( DataServerRequest r )
    {
        // Failed or empty responses are ignored. Otherwise only the first key that casts to a
        // character id is loaded, adding or replacing that character's sub-map. Returning right
        // after also keeps the loop off the file Load has just destroyed. If no key matches, a
        // warning is logged.
        if( !r.DidError && r.Data != null )
        {
            JSONFile file = UnityEngine.ScriptableObject.CreateInstance<JSONFile>();
            file.ParseFromString( r.Data );
            List<string> keys = file.GetAllKeys();
            foreach( string key in keys )
            {
                eCharacterId characterId;
                if( eCharacterId.TrySafeCast( key, out characterId ) )
                {
                    if( !m_SubMaps.ContainsKey( characterId ) )
                    {
                        m_SubMaps.Add( characterId, Load( characterId, file ) );
                    }
                    else
                    {
                        m_SubMaps[characterId] = Load( characterId, file );
                    }
                    return;
                }
            }
            UnityEngine.Debug.LogWarning( "No valid character Id found in customer config file." );
        }
    }
}
