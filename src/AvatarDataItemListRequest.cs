/// <summary>
/// How much item data an avatar data request ("ad") asks for.
/// </summary>
public enum AvatarDataItemListRequest
{
	MinimalData = 0,
	InventoryAppearance
}
