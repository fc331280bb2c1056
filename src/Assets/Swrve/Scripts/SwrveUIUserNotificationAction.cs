/// <summary>
/// Default-initialized fields of this type hold UIUserNotificationActionContextDefault, the zero
/// value.
/// </summary>
public enum UIUserNotificationActionContext
{
    UIUserNotificationActionContextDefault,

    UIUserNotificationActionContextMinimal
}

/// <summary>
/// The available behaviors for an action.
/// </summary>
public enum UIUserNotificationActionBehavior
{
    /// <summary>
    /// The default behavior.</summary>
    UIUserNotificationActionBehaviorDefault,

    /// <summary>
    /// A text input behavior.</summary>
    UIUserNotificationActionBehaviorTextInput
}
