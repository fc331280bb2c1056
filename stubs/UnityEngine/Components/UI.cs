// Stand-in for the UnityEngine.UI and UnityEngine.Rendering namespaces: the game names them in `using` lines but calls nothing in them.
namespace UnityEngine.UI
{
    internal static class Namespace { }
}

namespace UnityEngine.Rendering
{
    internal static class Namespace { }
}
