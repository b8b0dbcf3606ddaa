/// <summary>
/// A window's preload setting, read from the "Preload" column of the window chart.
/// </summary>
public enum PreloadType
{
}
