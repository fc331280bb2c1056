// Stand-in for UnityEngine.AssetBundle: no bundle is ever loaded in the stand-in, so nothing is found in one.

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object { return null; }
    }
}
