using UnityEngine;

/// <summary>
/// SubMapDebug. Any debug stuff you want to execute ASAP for a specific scene.
/// </summary>
public class SubMapDebug : MonoBehaviour 
{
}
