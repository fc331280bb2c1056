/*
 * Keeps a string-keyed table of values and persists it as JSON in two places: a per-name file
 * under the persistent data folder and a local copy stored through Utils. Construction loads at
 * once. If the local copy is empty, the older binary file is read instead: it holds a hash header
 * followed by UTF-16 JSON, and it is checked against a salted SHA-256 and rewritten as plain JSON
 * in both places. Otherwise the save file is accepted only when its text equals the local copy; on
 * a mismatch the files are deleted and a telemetry event is sent. Each Save or Remove rewrites the
 * whole table, while the typed Load overloads only read memory.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TelraTia.JsonUtilities;
using UnityEngine;

public class EncryptedSaveFile
{
  private const string FILE_PATH      = "AppSaveFile";
  private const string FILE_EXTENSION = ".bsesf";
  private const string HASH_EXTENSION = ".sfh";
  private const string HASH_PREFIX    = "fileID:";

  private const string ENCRYPTION_PREFIX = "SALT_PREFIX_PLACEHOLDER";
  private const string ENCRYPTION_SUFFIX = "SALT_SUFFIX_PLACEHOLDER";

  private const string LOG_TYPE       = "EncryptedSaveFile";
  private const string EXCEPTION_KEY  = "EXCEPTION";

  private const string LEGACY_SAVEFILE_TEST_SUFFIX = "_test";
  /// <summary>
  /// In the legacy file the 32-byte hash starts at byte 16 and the UTF-16 JSON starts at byte 50,
  /// so a legacy file needs at least 50 bytes.
  /// </summary>
  private const int LEGACY_SAVEFILE_HASH_OFFSET = 16;
  private const int HASH_LENGTH_IN_BYTES = 32;
  private const int LEGACY_JSON_OFFSET = 50; // HASH + EXTRA

  public enum eSaveManagerEvent
  {
    MISMATCHED_HASH,
    MISMATCHED_LEGACY_HASH,
    HASH_WRITE_EXCEPTION,
    SAVE_FILE_WRITE_EXCEPTION,
    HASH_READ_EXCEPTION,
    SAVE_FILE_READ_EXCEPTION,
    MODULE_UPDATE_SUCCESS,
    MODULE_UPDATE_FAILURE,
    LEGACY_LOADING_FAILURE
  }

  /// <summary>
  /// Both statics are read once, when the class is first used.
  /// </summary>
  private static readonly string PERSISTENT_DATA_PATH = UnityEngine.Application.persistentDataPath;

  private static readonly string DEVICE_UNIQUE_IDENTIFIER = UnityEngine.SystemInfo.deviceUniqueIdentifier;

  private Hashtable m_Hashtable = new Hashtable();
  private string m_FilePath = string.Empty;
  private string m_Filename = string.Empty;
  private string m_Hashname = string.Empty;
  /// <summary>
  /// Decides whether the device identifier is mixed into the salted hash; copied from SaveManager
  /// in the constructor.
  /// </summary>
  private bool m_UseUniqueIdentifier = true;

  private byte[] m_HashOnDisk;
  private byte[] m_ConfirmationHash;

  public EncryptedSaveFile(string filename) : this(FILE_PATH, filename) { }

  public EncryptedSaveFile(string filePath, string filename)
  {
    // The trailing separator lets the folder and file name be joined by plain concatenation, e.g.
    // "AppSaveFile/" + "profile.bsesf".
    m_FilePath = filePath + Path.DirectorySeparatorChar;
    m_Filename = filename + FILE_EXTENSION;
    m_Hashname = filename + HASH_EXTENSION;
    // Must be set before Load, because the legacy hash check inside Load depends on it.
    m_UseUniqueIdentifier = SaveManager.m_UseUniqueIdentifierInEncryption;
    Load();
  }

  /// All new projects should use unique identifiers, while only older projects should use old hash. If you're 
  /// not sure about this thing, ask your lead!
  [System.Obsolete("This is for older projects only. If you're not sure about this message, ask your lead!")]
  public bool UseUniqueIdentifier
  {
    get { return m_UseUniqueIdentifier; }
  }

  ~EncryptedSaveFile()
  {
    m_Hashtable.Clear();
    m_Hashtable = null;
    m_FilePath = null;
    m_Filename = null;
  }

  public void Remove(string key)
  {
    m_Hashtable.Remove(key);
    Save();
  }

  public void Save(string key, object val)
  {
    // Hashtable.Add throws on an existing key, so the old entry is removed first; each call then
    // rewrites the whole file.
    m_Hashtable.Remove(key);
    m_Hashtable.Add(key, val);
    Save();
  }

  public int Load(string key, int defaultValue)
  {
    int rVal = defaultValue;
    if (m_Hashtable.ContainsKey(key))
    {
      // If the stored text doesn't parse, TryParse sets rVal to 0 rather than keeping
      // defaultValue; the float overload behaves the same way.
      int.TryParse(m_Hashtable[key].ToString(), out rVal);
    }
    return rVal;
  }

  public float Load(string key, float defaultValue)
  {
    float rVal = defaultValue;
    if (m_Hashtable.ContainsKey(key))
    {
      float.TryParse(m_Hashtable[key].ToString(), out rVal);
    }
    return rVal;
  }

  public string Load(string key, string defaultValue)
  {
    string rVal = defaultValue;
    if (m_Hashtable.ContainsKey(key))
    {
      rVal = m_Hashtable[key].ToString();
    }
    return rVal;
  }

  public bool Save()
  {
    bool rSuccess = true;
    // Returns false without touching disk when there is no file name or no table.
    if (string.IsNullOrEmpty(m_Filename) || m_Hashtable == null)
      return false;

    CreateDirectoriesIfNecessary();

    string jsonData = EncodeAsJSONString(m_Hashtable);
    // With &= both writes always run even if the first fails, and the result is true only if both
    // succeed.
    rSuccess &= Utils.CreateLocalFile(".BudgeGameFiles", "Data", jsonData);

    rSuccess &= WriteSaveData(jsonData);
    return rSuccess;
  }

  public virtual string GetDeviceUniqueIdentifier()
  {
    return DEVICE_UNIQUE_IDENTIFIER;
  }

  public void Load()
  {
    m_Hashtable.Clear();
    string saveData = ReadSaveData();
    m_HashOnDisk = null;
    m_ConfirmationHash = null;

    // An empty local copy means the plain-JSON format was never written, so the legacy binary file
    // is migrated instead of parsed.
    if (SaveFileRequiresUpdate())
    {
      DoModuleUpdate();
    }
    else if (SaveDataIsValid(saveData))
    {
      // Reached when the save file is missing or empty, or when its text matches the local copy
      // exactly.
      m_Hashtable = JSONToHashtable(saveData);
    }
    else
    {
      Dictionary<string, string> parameters = new Dictionary<string, string>();
      parameters["saveFile"] = saveData;

      if (m_HashOnDisk != null || m_ConfirmationHash != null)
      {
        parameters["hashOnDisk"]      = BytesToString(m_HashOnDisk);
        parameters["confirmationHash"]= BytesToString(m_ConfirmationHash);
      }

      // Any other text means the two copies disagree. The raw save text is sent with the event,
      // and both the save and hash files are deleted, leaving an empty table.
      SendTelemetry(eSaveManagerEvent.MISMATCHED_HASH, parameters);
      Delete();
    }
  }

  /// <summary>
  /// Formats bytes as space-separated uppercase hex, e.g. {0x0A, 0xFF} gives "0A FF"; null gives an
  /// empty string.
  /// </summary>
  public static string BytesToString(byte[] bytes)
  {
    string str = string.Empty;

    if (bytes != null)
    {
      for (int i = 0; i < bytes.Length; i++)
      {
        str += " " + bytes[i].ToString("x2");
      }
    }

    return str.Trim().ToUpper();
  }

  private bool SaveDataIsValid(string saveData)
  {
    // No save file yet counts as valid, so a first run is not reported as a mismatch.
    if (string.IsNullOrEmpty(saveData))
      return true;

    string legacyJson = Utils.RetrieveLocalFile(".BudgeGameFiles", "Data");
    if (legacyJson == saveData)
    {
      return true;
    }
    return false;
  }

  private void CreateDirectoriesIfNecessary()
  {
    string directory = Path.Combine(Utils.PersistentDataPath(), m_FilePath);

    if (!Directory.Exists(directory))
    {
      Directory.CreateDirectory(directory);
    }
  }

  private bool SaveFileRequiresUpdate()
  {
    // Right now, all we need to check is if our new save file exists or not.
    string legacyJson = Utils.RetrieveLocalFile(".BudgeGameFiles", "Data");
    if (string.IsNullOrEmpty(legacyJson))
    {
      return true;
    }
    return false;
  }

  private string GetLegacySaveDataIfValid()
  {
    string directory = Path.Combine(Utils.PersistentDataPath(), m_FilePath);

    // directory already ends with a separator because m_FilePath does, so this is the same path
    // GetSaveFileFullPath builds.
    if (File.Exists(directory + m_Filename))
    {
      byte[] allBytes = File.ReadAllBytes(directory + m_Filename);

      // Shorter files can't hold the header, so they are treated as having no legacy data.
      if (allBytes.Length < LEGACY_JSON_OFFSET)
        return string.Empty;

      byte[] legacyJsonBytes = new byte[allBytes.Length - LEGACY_JSON_OFFSET];
      for (int i = 0; i < legacyJsonBytes.Length; i++)
      {
        legacyJsonBytes[i] = allBytes[i + LEGACY_JSON_OFFSET];
      }

      // The payload is decoded as UTF-16 and rehashed through CreateHashFromString for comparison
      // with the stored header.
      string legacyJson = Encoding.Unicode.GetString(legacyJsonBytes);
      byte[] legacyHashBytes = CreateHashFromString(legacyJson);

      bool hashesMatch = true;
      // Compares all 32 computed bytes against bytes 16 to 47 of the file, without stopping at the
      // first difference.
      for (int i = 0; i < legacyHashBytes.Length; i++)
      {
        hashesMatch &= legacyHashBytes[i] == allBytes[i+LEGACY_SAVEFILE_HASH_OFFSET];
      }

      if (hashesMatch)
      {
        return legacyJson;
      }
      else
      {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The file is read again as text only for the telemetry payload, before Delete removes it.
        parameters["saveFile"] = File.ReadAllText(GetSaveFileFullPath());
        SendTelemetry(eSaveManagerEvent.MISMATCHED_LEGACY_HASH, parameters);
        Delete();
      }
    }
    return string.Empty;
  }

  private void DoModuleUpdate()
  {
    string legacyJson = GetLegacySaveDataIfValid();

    bool rSuccess = true;
    // The migrated table replaces the in-memory one and is then written to both the save file and
    // the local copy.
    m_Hashtable = JSONToHashtable(legacyJson);

    string hashtableJson = EncodeAsJSONString(m_Hashtable);
    CreateDirectoriesIfNecessary();
    rSuccess &= WriteSaveData(hashtableJson);
    rSuccess &= Utils.CreateLocalFile(".BudgeGameFiles", "Data", hashtableJson);
    // Rereads the save file and compares it with the local copy just written, confirming that both
    // hold the same text.
    rSuccess &= SaveDataIsValid(ReadSaveData());

    // We could delete the old save file hash at this point, since it's useless, but it'll get
    // overwritten, so we don't have to do it.
    if (rSuccess)
    {
      SendTelemetry(eSaveManagerEvent.MODULE_UPDATE_SUCCESS);
    }
    else
    {
      SendTelemetry(eSaveManagerEvent.MODULE_UPDATE_FAILURE);
    }
  }

  private byte[] CreateHashFromString(string input)
  {
    SHA256 sha256 = SHA256.Create();

    // The hash covers the UTF-16 bytes of prefix, optional device identifier, input and suffix.
    // When the identifier is used, the same JSON on another device gives a different 32-byte
    // SHA-256.
    string stringToHash = ENCRYPTION_PREFIX +
                          ((m_UseUniqueIdentifier) ? GetDeviceUniqueIdentifier() : string.Empty) + 
                          input + ENCRYPTION_SUFFIX;

    byte[] bytes = Encoding.Unicode.GetBytes(stringToHash);

    return sha256.ComputeHash(bytes);
  }

  private bool WriteSaveData(string saveData)
  {
    string fullpath = GetSaveFileFullPath();

    try
    {
      // Empty data skips the write but still returns true, leaving any earlier file in place.
      if (saveData.Length > 0)
      {
        File.WriteAllText(fullpath, saveData);
      }

      return true;
    }
    catch (System.Exception ex)
    {
      SendException(eSaveManagerEvent.SAVE_FILE_WRITE_EXCEPTION, ex);
    }

    return false;
  }

  private string ReadSaveData()
  {
    string rVal = string.Empty;
    string fullpath = GetSaveFileFullPath();

    try
    {
      // A missing file yields an empty string, which Load treats as valid.
      if (File.Exists(fullpath))
      {
        rVal = File.ReadAllText(fullpath);
      }
    }
    catch(System.Exception ex)
    {
      SendException(eSaveManagerEvent.SAVE_FILE_READ_EXCEPTION, ex);
    }
    return rVal;
  }


  /// <summary>
  /// Stores the salted hash of saveData as raw bytes in the hash file beside the save file.
  /// </summary>
  private bool WriteHashData(string saveData)
  {
    string fullpath = GetHashFileFullPath();
    byte[] hash = CreateHashFromString(saveData);
    try
    {
      File.WriteAllBytes(fullpath, hash);
      return true;
    }
    catch (System.Exception ex)
    {
      SendException(eSaveManagerEvent.HASH_WRITE_EXCEPTION, ex);
    }
    return false;
  }

  /// <summary>
  /// Returns null when the hash file is missing or can't be read.
  /// </summary>
  private byte[] ReadHashData()
  {
    string fullpath = GetHashFileFullPath();

    try
    {
      if (File.Exists(fullpath))
      {
        return File.ReadAllBytes(fullpath);
      }
    }
    catch(System.Exception ex)
    {
      SendException(eSaveManagerEvent.HASH_READ_EXCEPTION, ex);
    }

    return null;
  }

  private string GetSaveFileFullPath()
  {
    string fullpath = Path.Combine(Utils.PersistentDataPath(), m_FilePath + m_Filename);
    return fullpath;
  }

  private string GetHashFileFullPath()
  {
    string fullpath = Path.Combine(Utils.PersistentDataPath(), m_FilePath + m_Hashname);
    return fullpath;
  }

  private bool HashesAreEqual(byte[] lhs, byte[] rhs)
  {
    // Two null hashes count as equal; one null or differing lengths do not.
    if (lhs == null && rhs == null)
      return true;
    if (lhs == null || rhs == null || lhs.Length != rhs.Length)
      return false;

    for (int i = 0; i < lhs.Length; i++)
    {
      if (lhs[i] != rhs[i])
        return false;
    }

    return true;
  }

  /// <summary>
  /// File.Delete doesn't throw for a missing file, so this works when only one of the two exists;
  /// the table is reset either way.
  /// </summary>
  private void Delete()
  {
    File.Delete(GetSaveFileFullPath());
    File.Delete(GetHashFileFullPath());
    m_Hashtable = new Hashtable();
  }

  private string EncodeAsJSONString(Hashtable values)
  {
    var jsonString = BudgeJson.jsonEncode(values, false, false);
    // A null encoding result becomes an empty string, which WriteSaveData then skips writing.
    return jsonString == null ? string.Empty : jsonString;
  }

  private Hashtable JSONToHashtable(string data)
  {
    Hashtable hash = (Hashtable) BudgeJson.jsonDecode(data);
    // The cast expects the decoded root to be an object; a null result becomes an empty table.
    return hash == null ? new Hashtable() : hash;
  }

  private void SendException(eSaveManagerEvent eventType, System.Exception exception)
  {
    Dictionary<string, string> exceptionParam = new Dictionary<string, string>();
    exceptionParam.Add(EXCEPTION_KEY, exception.ToString());

    SendTelemetry(eventType, exceptionParam);
  }

  private void SendTelemetry(eSaveManagerEvent eventType, Dictionary<string, string> parameters = null)
  {
    // Initialize this when it's supposed to.
    if (parameters == null)
      parameters = new Dictionary<string, string>();

    // Adds or overwrites the eventType key on the caller's dictionary before logging it under
    // LOG_TYPE.
    parameters["eventType"] = eventType.ToString();

    BudgeTelemetryWrapper.LogDebug(LOG_TYPE, parameters);
  }
}
