/// <summary>
/// Notification permission state: not asked yet, denied, or authorized.
/// </summary>
public enum OSNotificationPermission
{
    NotDetermined,
    Denied,
    Authorized
}
