/// <summary>
/// The kind of a prize chest, as the prize chest chart's ChestType column numbers it.
/// </summary>
public enum EChestType
{
}
