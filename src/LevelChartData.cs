using System;
using System.Collections.Generic;

/// <summary>
/// The kinds of level.
/// </summary>
public enum ELevelType
{
	WORLD,
	MENU_LOGIN,
	TUTORIAL,
	DEN,
	MINIGAME,
	PARTY
}

/// <summary>
/// A level (scene) the player can be in: its kind, whether it is open, whether it is indoors, and
/// the avatars allowed in it.
/// </summary>
[Serializable]
public class LevelDef : BundledDef
{
	public ELevelType levelType;
	public bool isAvailable;
	public bool isInterior;
	public List<string> allowedAvatars = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		levelType = (ELevelType)LoadInt("LevelType");
		isAvailable = LoadBool("IsAvailable", true);
		isInterior = LoadBool("IsInterior", false);
		allowedAvatars = LoadStringList("AllowedAvatars");
	}

	/// <summary>
	/// An empty allowed list lets every avatar in.
	/// </summary>
	public bool IsAvatarAllowed(string inAvatarDefID)
	{
		return allowedAvatars.Count == 0 || allowedAvatars.Contains(inAvatarDefID);
	}
}

/// <summary>
/// The levels of the game.
/// </summary>
[BundleRootPath("Levels/")]
public class LevelChartData : ChartDataObject<LevelDef, LevelChartData>
{
}
