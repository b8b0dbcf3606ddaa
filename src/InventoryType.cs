/// <summary>
/// The kind of an inventory item, as the server numbers it (gifts carry it first).
/// </summary>
public enum InventoryType
{
	Avatar = 0,
	AvatarAccessory,
	DenAccessory,
	DenRoom,
	Currency,
	EBook
}
