/// <summary>
/// The  activation modes available for an action.
/// </summary>
public enum UIUserNotificationActivationMode
{
    /// <summary>
    /// The app launches or returns to foreground.</summary>
    UIUserNotificationActivationModeForeground,

    /// <summary>
    /// The app is launched, unless it's currently suspended, and you allot it a maximum of 30 seconds to run.</summary>
    UIUserNotificationActivationModeBackground
}
