using System.Collections;
using UnityEngine;

/// <summary>
/// A mini-game's place in a level or den: once the HUD is up (and the den is not being
/// customized) it puts up the UI_MiniGame button that opens the game's splash.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class MiniGameSplash : ManagedBehaviour
{
	[RootSelector("MiniGame", "MiniGameChartData")]
	public string miniGameID;

	/// <summary>
	/// Where the player stands again after the game; null for the level's own start.
	/// </summary>
	public Transform returnSpawnPoint;

	public override void MStart()
	{
		base.MStart();
		// Run on the shared coroutine host, so the wait goes on even if this object is switched off.
		GCR.instance.StartCoroutine(SpawnButton());
	}

	private IEnumerator SpawnButton()
	{
		while (DenManager.instance != null && DenManager.instance.Customizing)
		{
			yield return null;
		}

		while (UI_HUD.instance == null)
		{
			yield return null;
		}

		if (this == null)
		{
			yield break;
		}

		GameObject button = Instantiate(Resources.Load<GameObject>("UI_MiniGame")) as GameObject;
		button.transform.parent = transform;
		button.transform.localPosition = Vector3.zero;
		button.transform.localRotation = Quaternion.identity;
		button.GetComponent<UI_MiniGame>().Setup(this);
	}
}
