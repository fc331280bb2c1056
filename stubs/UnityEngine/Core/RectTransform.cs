// Stand-in for UnityEngine.RectTransform: a Transform the game names as a type only (no UI rectangle is read).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
    }
}
