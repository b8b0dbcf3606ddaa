namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// Base of the behaviours that make up a mini-game's scene objects.
/// </summary>
public partial class MiniGameObject : ManagedBehaviour
{
}
}
