using UnityEngine;

/// <summary>
/// MainMenuDebug. Any debug stuff you want to execute ASAP for a specific scene.
/// </summary>
public class MainMenuDebug : MonoBehaviour 
{
}
