// Stand-in for UnityEngine.AssetBundle: no bundle is ever loaded in the stand-in, so nothing is found in one.
using System;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
        public static AssetBundle LoadFromFile(string path) { Debug.LogWarning("AssetBundle.LoadFromFile: bundles cannot be read by the stand-in: " + path); return null; }
    }
}
