/// <summary>
/// The kinds of custom keyboard layout.
/// </summary>
public enum KeyboardType
{
	Default,
	Chat
}

/// <summary>
/// The game's own on-screen keyboard, used instead of the device's where one is in the scene.
/// </summary>
public class KeyboardManager : SingletonManagerBase<KeyboardManager>
{
	public static KeyboardType layoutType;

	public static bool CustomKeyboardAvailable
	{
		get { return instance != null; }
	}

	public bool IsOpen { get; private set; }

	public void Close()
	{
		IsOpen = false;
	}
}
