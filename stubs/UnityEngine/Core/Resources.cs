// Stand-in for UnityEngine.Resources: data files and JSON prefabs from the Resources folder beside the build; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".xml", ".json", ".txt", ".bytes", ".csv", ".html", ".htm", ".yaml", ".yml", ".fnt", ".md" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = type.FullName + "|" + path.ToLowerInvariant();
            if (s_Placed.TryGetValue(path.ToLowerInvariant(), out Object placed) && placed != null && type.IsInstanceOfType(placed)) return placed;
            if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset = LoadFile(FindFiles(path), path, type) ?? Placeholder(path, type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).ToList()) s_Cache.Remove(pair.Key);
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
        internal static void Reset() { s_Cache.Clear(); s_Placed.Clear(); }

        // Stand-in only: the Player or a test puts an asset that the game's Resources folder would hold (a ScriptableObject
        // made with CreateInstance, as the asset file would give it) at a path; Load answers it for any type it is.
        static readonly Dictionary<string, Object> s_Placed = new Dictionary<string, Object>();
        public static void Place(string path, Object asset) { s_Placed[(path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant()] = asset; }

        // ---- files ----
        static string FindDirectory(string path)
        {
            string dir = Root;
            if (!Directory.Exists(dir)) return null;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }
        static string[] FindFiles(string path)
        {
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(slash < 0 ? "" : path.Substring(0, slash));
            if (dir == null) return new string[0];
            string file = path.Substring(slash + 1);
            return Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(f), file, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        static Object LoadFile(string[] files, string path, Type type)
        {
            string name = Path.GetFileName(path);
            foreach (string f in files)
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (ext == ".meta") continue;
                if (ext == ".prefab" && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
                {
                    GameObject prefab = Prefab.Build(File.ReadAllText(f), name);
                    return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
                }
                bool text = TextExtensions.Contains(ext);
                if (text && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(name, File.ReadAllBytes(f));
                if (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    string json = File.ReadAllText(f);
                    return ScriptableObject.Create(type, so => { so.name = name; JsonUtility.FromJsonOverwrite(json, so); });
                }
            }
            return null;
        }

        // Missing art (textures, sprites, audio clips, materials, meshes, fonts, animation clips) is a blank asset of the
        // asked type; a missing prefab, component or data asset is null, as in Unity.
        static readonly Type[] ArtTypes = { typeof(Texture), typeof(Sprite), typeof(AudioClip), typeof(Material), typeof(Mesh), typeof(Font), typeof(AnimationClip) };
        static Object Placeholder(string path, Type type)
        {
            if (!ArtTypes.Any(a => a.IsAssignableFrom(type))) return null;
            Type concrete = type;
            if (concrete.IsAbstract)
                concrete = typeof(Resources).Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(t => Depth(t)).ThenBy(t => t.Name, StringComparer.Ordinal).FirstOrDefault();
            if (concrete == null) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(concrete, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(concrete); o.AssignNewId(); }
            o.name = Path.GetFileName(path);
            return o;
        }
        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }
    }
}
