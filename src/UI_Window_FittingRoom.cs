using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

/// <summary>
/// The fitting room: the player's avatar in the avatar viewer, trying on a store item before
/// buying it.
/// </summary>
public partial class UI_Window_FittingRoom : UIWindow
{
	public static UI_Window_FittingRoom instance { get; private set; }

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
	}

	protected override void OnClose()
	{
		base.OnClose();
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// The item to try on: once the viewer's avatar has spawned, a clothing item is worn in place of
	/// whatever the avatar wears on the same attach point.
	/// </summary>
	public void SetupFittingRoomInfo(PurchasedItemInfo inInfo)
	{
		AvatarAccessoryInfo tryOn = inInfo as AvatarAccessoryInfo;
		if (tryOn != null)
		{
			GCR.instance.StartCoroutine(TryOn(tryOn));
		}
	}

	private IEnumerator TryOn(AvatarAccessoryInfo inTryOn)
	{
		yield return null;
		while (UI_AvatarViewer.instance != null && !UI_AvatarViewer.instance.finishedSpawning)
		{
			yield return null;
		}
		ActorBase avatar = UI_AvatarViewer.instance == null ? null : UI_AvatarViewer.instance.spawnedAvatar;
		if (avatar == null)
		{
			yield break;
		}
		AvatarAccessoryDef tryOnDef = (AvatarAccessoryDef)inTryOn.def;
		List<AvatarAccessoryInfo> worn = new List<AvatarAccessoryInfo>();
		foreach (AvatarAccessoryInfo accessory in avatar.info.EquippedAccessories ?? new List<AvatarAccessoryInfo>())
		{
			if (((AvatarAccessoryDef)accessory.def).attachPoint != tryOnDef.attachPoint)
			{
				worn.Add(accessory);
			}
		}
		worn.Add(inTryOn);
		avatar.overrideAccessories = worn;
		avatar.UpdateAccessoriesFromInfo();
	}
}
