using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// How a mini-game round ended for the local player; NOT_AVAILABLE while no result is known.
/// </summary>
public enum EWinCondition
{
	NOT_AVAILABLE = 0,
	SUCCESS,
	FAILURE,
	TIE
}

///-------------------------------------------------------------------------------
/// <summary>
/// Base of every mini-game manager: the game's def ID, its clock, pausing, the round result,
/// gem rewards and the way back to the level the player came from.
/// </summary>
public partial class MiniGameBase : ManagedBehaviour
{
	///-----------------------------------------------------------------------------
	/// <summary>
	/// A prize won in a mini-game: the name and icon shown for it.
	/// </summary>
	public class Prize
	{
		public string name;
		public Texture icon;
	}

	/// <summary>
	/// The running mini-game; MiniGameBase&lt;T&gt;.instance casts it to the game's own type.
	/// </summary>
	protected static MiniGameBase baseInstance;

	/// <summary>
	/// Set by SharedUtils.LoadMiniGame: the game being launched and the level to go back to.
	/// </summary>
	public static MiniGameDef launchedMiniGameDef;
	public static string returnLevelID;

	[RootSelector("MiniGame", "MiniGameChartData")]
	public string miniGameID;

	/// <summary>
	/// When true, losing the application focus leaves the game (used by the server-driven games).
	/// </summary>
	public bool ExitGameIfFocusChange;

	/// <summary>
	/// Seconds played in the current round; stands still while paused.
	/// </summary>
	protected float _gameTime;

	private bool _paused;
	private bool _exited;

	#region Lifecycle
	public override void MAwake()
	{
		base.MAwake();
		baseInstance = this;
	}

	public override void MStart()
	{
		base.MStart();

		// A game launched through LoadMiniGame takes that def; one reached some other way (e.g. the
		// offline menu's teleport) is found through the level it runs in.
		if (string.IsNullOrEmpty(miniGameID))
		{
			if (launchedMiniGameDef != null)
			{
				miniGameID = launchedMiniGameDef.defID;
			}
			else if (LevelManager.instance != null)
			{
				MiniGameDef def = FindDefForLevel(LevelManager.instance.currentLevelID);
				if (def != null)
				{
					miniGameID = def.defID;
				}
			}
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();

		if (!_paused)
		{
			_gameTime += Time.deltaTime;
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		if (baseInstance == this)
		{
			baseInstance = null;
		}
	}

	void OnApplicationFocus(bool inHasFocus)
	{
		if (!inHasFocus && ExitGameIfFocusChange)
		{
			ExitGame();
		}
	}
	#endregion

	#region Game flow
	/// <summary>
	/// Starts a new round: the clock restarts and the game runs unpaused.
	/// </summary>
	public virtual void StartGame()
	{
		_gameTime = 0f;
		_paused = false;
	}

	/// <summary>
	/// Tells the server that another play of this game begins; the caller then runs StartGame.
	/// </summary>
	public void Replay()
	{
		MinigameXtHandler.Start(miniGameID);
	}

	/// <summary>
	/// Ends the round with inCondition: counts the game in the def's game-count user var, then
	/// hands on to Success or Failure.
	/// </summary>
	public void GameOver(EWinCondition inCondition)
	{
		Dbg.Log("MiniGame " + miniGameID + ": game over, " + inCondition);

		MiniGameDef def = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(miniGameID, false);
		if (def != null && !string.IsNullOrEmpty(def.gameCountVar) && UserInfo.Me != null)
		{
			UserInfo.Me.SetUserVar(def.gameCountVar, 1);
		}

		if (inCondition == EWinCondition.SUCCESS)
		{
			Success();
		}
		else if (inCondition == EWinCondition.FAILURE)
		{
			Failure();
		}
	}

	public virtual void Success()
	{
	}

	public virtual void Failure()
	{
	}

	/// <summary>
	/// Leaves the game once: tells the server and goes back to the level the game was launched from.
	/// </summary>
	public virtual void ExitGame()
	{
		if (_exited)
		{
			return;
		}
		_exited = true;

		MinigameXtHandler.Leave();
		launchedMiniGameDef = null;

		string levelID = string.IsNullOrEmpty(returnLevelID) ? WorldLevelID : returnLevelID;
		returnLevelID = null;
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(levelID);
	}
	#endregion

	#region Pause
	public void Pause()
	{
		if (_paused)
		{
			return;
		}
		_paused = true;
		OnGamePaused();
	}

	public void UnPause()
	{
		if (!_paused)
		{
			return;
		}
		_paused = false;
		OnGameUnPaused();
	}

	public bool IsPaused()
	{
		return _paused;
	}

	public virtual void OnGamePaused()
	{
	}

	public virtual void OnGameUnPaused()
	{
	}
	#endregion

	#region Rewards
	/// <summary>
	/// Awards gems for this game through the server; nothing is sent for zero or less.
	/// </summary>
	public void GiveGems(int inGemCount)
	{
		if (inGemCount > 0)
		{
			MinigameXtHandler.GiveGems(inGemCount, miniGameID);
		}
	}

	/// <summary>
	/// Tells the player about a won prize with a popup naming it.
	/// </summary>
	public void GivePrize(Prize inPrize)
	{
		Dbg.Log("MiniGame " + miniGameID + ": prize " + inPrize.name);
		WindowManager.QueuePopupOK(inPrize.name, string.Empty);
	}
	#endregion

	/// <summary>
	/// The world level a game goes back to when it was not launched from a level.
	/// </summary>
	private const string WorldLevelID = "1446";

	private static MiniGameDef FindDefForLevel(string inLevelID)
	{
		foreach (string defID in ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefIDs())
		{
			MiniGameDef def = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(defID, false);
			if (def != null && def.levelRef == inLevelID)
			{
				return def;
			}
		}
		return null;
	}
}
}
