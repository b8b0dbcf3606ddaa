/// <summary>
/// The kind of an item offered in a trade, as the server numbers it. (UI_Trade_Item reads the
/// same enum as TradableType.)
/// </summary>
public enum TradeItemType
{
	AvatarAccessory = 0,
	DenAccessory
}
