// Stand-in for UnityEngine.PlayerPrefs: typed key-values kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Entry { public string Type { get; set; } public string Value { get; set; } }
        static Dictionary<string, Entry> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, Entry> Values
        {
            get
            {
                string file = FilePath;
                if (s_Values == null || s_LoadedFrom != file)
                {
                    s_LoadedFrom = file;
                    s_Values = new Dictionary<string, Entry>();
                    try
                    {
                        if (File.Exists(file)) s_Values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? new Dictionary<string, Entry>();
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message); }
                }
                return s_Values;
            }
        }

        static void Set(string key, string type, string value) { Values[key] = new Entry { Type = type, Value = value }; }
        static string Get(string key, string type) { return Values.TryGetValue(key, out Entry e) && e.Type == type ? e.Value : null; }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (key != null) Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true })); }
            catch (Exception e) { Debug.LogError("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
        }

        // Drops what is in memory (unsaved changes are lost, as when the app is killed); the file is read again on next use.
        internal static void Reset() { s_Values = null; s_LoadedFrom = null; }
    }
}
