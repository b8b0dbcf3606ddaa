/// <summary>
/// The device's notifications. No notification service of the device is part of this build, so
/// registering records on the device that the player agreed to notifications.
/// </summary>
public static partial class NotificationManager
{
	private const string RegisteredKey = "RegisteredForNotifications";

	public static void RegisterForNotifications()
	{
		LocalSaveManager.SetBool(RegisteredKey, true, false, true);
		Dbg.Log("NotificationManager: registered for notifications");
	}
}
