using System.Globalization;
using FENSANOR.NGUI;
using System.IO;
using MiniGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers shared across the game.
/// </summary>
public static partial class SharedUtils
{
	/// <summary>
	/// The lengths a user name and a password may have.
	/// </summary>
	public const int UserNameLengthMin = 3;
	public const int UserNameLengthMax = 20;
	public const int PasswordLengthMax = 20;

	public static readonly Vector3 Zero = Vector3.zero;
	public static readonly Vector3 One = Vector3.one;
	public static readonly Quaternion Identity = Quaternion.identity;

	/// <summary>
	/// The folder where the game keeps its saved files and caches.
	/// </summary>
	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// Shows or hides a UI object; a missing object is ignored.
	/// </summary>
	public static void SetActiveUI(this GameObject inObject, bool inActive)
	{
		if (inObject != null && inObject.activeSelf != inActive)
		{
			inObject.SetActive(inActive);
		}
	}

	/// <summary>
	/// Reports, through inCallback, whether the device can reach the network.
	/// </summary>
	public static IEnumerator InternetConnected(Action<bool> inCallback)
	{
		inCallback(Application.internetReachability != NetworkReachability.NotReachable);
		yield break;
	}

	/// <summary>
	/// Today's date and time on this device.
	/// </summary>
	public static DateTime GetDate()
	{
		return DateTime.Now;
	}

	/// <summary>
	/// Whether inDate lies between inStart and inEnd, both included.
	/// </summary>
	public static bool Date_IsInRange(DateTime inDate, DateTime inStart, DateTime inEnd)
	{
		return inDate >= inStart && inDate <= inEnd;
	}

	/// <summary>
	/// A random whole number from inMin to inMax, both included.
	/// </summary>
	public static int Randomize(int inMin, int inMax)
	{
		return UnityEngine.Random.Range(inMin, inMax + 1);
	}

	/// <summary>
	/// A random number from inMin to inMax.
	/// </summary>
	public static float Randomize(float inMin, float inMax)
	{
		return UnityEngine.Random.Range(inMin, inMax);
	}

	/// <summary>
	/// Shows or hides an object; a missing object is ignored.
	/// </summary>
	public static void SetActive(GameObject inObject, bool inActive)
	{
		if (inObject != null)
		{
			inObject.SetActive(inActive);
		}
	}

	/// <summary>
	/// A copy of inOriginal, as Instantiate makes it.
	/// </summary>
	public static UnityEngine.Object Instance(UnityEngine.Object inOriginal)
	{
		return UnityEngine.Object.Instantiate(inOriginal);
	}

	public static UnityEngine.Object Instance(UnityEngine.Object inOriginal, Vector3 inPosition, Quaternion inRotation)
	{
		return UnityEngine.Object.Instantiate(inOriginal, inPosition, inRotation);
	}

	/// <summary>
	/// Where inValue lies between inMin and inMax, from 0 to 1.
	/// </summary>
	public static float GetPercentage(this float inValue, float inMin, float inMax)
	{
		return Mathf.Clamp01(Mathf.InverseLerp(inMin, inMax, inValue));
	}

	/// <summary>
	/// The value inPercentage of the way from inMin to inMax.
	/// </summary>
	public static float GetValueFromPercentage(float inPercentage, float inMin, float inMax)
	{
		return Mathf.Lerp(inMin, inMax, inPercentage);
	}

	/// <summary>
	/// The transform named inName among inTransform and all below it; a miss is logged when
	/// inShowErrors.
	/// </summary>
	public static Transform FindChildByName(this Transform inTransform, string inName, bool inShowErrors = true)
	{
		if (inTransform.name == inName)
		{
			return inTransform;
		}
		foreach (Transform child in inTransform)
		{
			Transform found = child.FindChildByName(inName, false);
			if (found != null)
			{
				return found;
			}
		}
		if (inShowErrors)
		{
			Dbg.LogError("FindChildByName: no " + inName + " under " + inTransform.name);
		}
		return null;
	}

	/// <summary>
	/// Puts inObject on inLayer, and its children too when inRecursive.
	/// </summary>
	public static void SetLayer(GameObject inObject, int inLayer, bool inRecursive)
	{
		inObject.layer = inLayer;
		if (inRecursive)
		{
			foreach (Transform child in inObject.transform)
			{
				SetLayer(child.gameObject, inLayer, true);
			}
		}
	}

	public static void SetLayer(this Transform inTransform, int inLayer)
	{
		SetLayer(inTransform.gameObject, inLayer, true);
	}

	public static void SetLayerRecursively(this GameObject inObject, int inLayer)
	{
		SetLayer(inObject, inLayer, true);
	}

	/// <summary>
	/// The renderers of inTransform and everything below it.
	/// </summary>
	public static List<Renderer> GetAllChildRenderers(this Transform inTransform)
	{
		return GetRenderers(inTransform, true);
	}

	/// <summary>
	/// The whole numbers of inText, separated by inSeparator: "1|4|9" gives {1, 4, 9}.
	/// </summary>
	public static HashSet<int> StringToIntSet(string inText, char inSeparator)
	{
		HashSet<int> set = new HashSet<int>();
		foreach (string part in inText.Split(new[] { inSeparator }, StringSplitOptions.RemoveEmptyEntries))
		{
			set.Add(int.Parse(part));
		}
		return set;
	}

	/// <summary>
	/// Plays the sound with inDefID, when there is an AudioManager.
	/// </summary>
	public static void PlaySound(string inDefID)
	{
		if (SingletonManagerBase<AudioManager>.instance != null)
		{
			SingletonManagerBase<AudioManager>.instance.PlaySound(inDefID);
		}
	}

	/// <summary>
	/// Whether the calendar def with inCalendarDefID is available today; false when there is none.
	/// </summary>
	public static bool CalendarDateIsAvailable(string inCalendarDefID)
	{
		CalendarDef def = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(inCalendarDefID, false);
		return def != null && def.isAvailable;
	}

	/// <summary>
	/// Lets go of the assets nothing uses any more; inForce also collects the garbage at once.
	/// </summary>
	public static void ClearAssets(bool inForce)
	{
		Resources.UnloadUnusedAssets();
		if (inForce)
		{
			GC.Collect();
		}
	}

	/// <summary>
	/// Queues an OK popup; inCallback gets the button that closed it.
	/// </summary>
	public static void QueuePopup(string inBody, string inTitle, Action<string> inCallback = null, string inButtonText = null)
	{
		WindowManager.QueuePopupOK(inBody, inTitle, inCallback, inButtonText);
	}

	/// <summary>
	/// Queues an error popup whose button resets the core.
	/// </summary>
	public static void PopupErrorAndResetCore(string inBody, string inTitle)
	{
		WindowManager.QueuePopupOK(inBody, inTitle, button => CoreReset(SplashError.NONE));
	}

	/// <summary>
	/// Resets the core; inError is shown on the splash afterwards unless it is NONE.
	/// </summary>
	public static void CoreReset(SplashError inError)
	{
		Core.instance.Reset(inError);
	}

	/// <summary>
	/// The store page where this app is updated.
	/// </summary>
	public static string GetAppUpdateURL()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "itms-apps://itunes.apple.com/app/" + Application.identifier;
		}
		return "market://details?id=" + Application.identifier;
	}

	/// <summary>
	/// The kinds of inventory that have a size limit.
	/// </summary>
	public enum EInventoryType
	{
		AVATAR,
		AVATAR_ACC,
		DEN,
		DEN_ACC
	}

	/// <summary>
	/// The sizes an image is loaded at.
	/// </summary>
	public enum EImageQuality
	{
		LQ,
		HQ
	}

	/// <summary>
	/// The best-dressed contest's wardrobe, built once from the chart so its inventory ids stay put.
	/// </summary>
	private static List<AvatarAccessoryInfo> _bestDressedItems;

	/// <summary>
	/// A colour from 0-255 channel values.
	/// </summary>
	public static Color SetColor(float inR, float inG, float inB, float inA = 255f)
	{
		return new Color(inR / 255f, inG / 255f, inB / 255f, inA / 255f);
	}

	/// <summary>
	/// Destroys every child of inParent; a missing parent is ignored.
	/// </summary>
	public static void DestroyChildren(Transform inParent)
	{
		if (inParent == null)
		{
			return;
		}
		for (int i = inParent.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(inParent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Shows or hides every object of the group.
	/// </summary>
	public static void SetActiveUIGroup(GameObject[] inGroup, bool inActive)
	{
		for (int i = 0; i < inGroup.Length; i++)
		{
			SetActiveUI(inGroup[i], inActive);
		}
	}

	public static bool CaseInsensitiveContains(string inText, string inValue)
	{
		return inText != null && inValue != null && inText.IndexOf(inValue, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	/// <summary>
	/// "count/max" for the local user's inventory of the given kind.
	/// </summary>
	public static string GetInventoryCountString(EInventoryType inType)
	{
		UserInfo user = UserInfo.Me.User;
		switch (inType)
		{
			case EInventoryType.AVATAR:
				return user.AvatarList.Count + "/" + user.MaxAvatars;
			case EInventoryType.AVATAR_ACC:
				return user.avatarAccessories.Count + "/" + user.MaxClothingItems;
			case EInventoryType.DEN:
				return user.denRooms.Count + "/" + user.MaxDenRooms;
			default:
				return user.denAccessories.Count + "/" + user.MaxDenItems;
		}
	}

	/// <summary>
	/// The local user's accessories that carry inSortTag.
	/// </summary>
	public static List<AvatarAccessoryInfo> GetAvatarItems(string inSortTag)
	{
		return UserInfo.Me.User.avatarAccessories.FindAll(info => HasAvatarSortTag(info, inSortTag));
	}

	/// <summary>
	/// The accessories offered in the best-dressed contest (one of every accessory in the chart,
	/// with its first colours), those carrying inSortTag when one is given.
	/// </summary>
	public static List<AvatarAccessoryInfo> GetAvatarItemsBestDressed(string inSortTag = null)
	{
		if (_bestDressedItems == null)
		{
			_bestDressedItems = new List<AvatarAccessoryInfo>();
			List<AvatarAccessoryDef> defs = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.instance.defList;
			for (int i = 0; i < defs.Count; i++)
			{
				AvatarAccessoryInfo info = new AvatarAccessoryInfo();
				info.def = defs[i];
				// Contest items are not owned: they get negative inventory ids of their own.
				info.invId = -(i + 1);
				List<string> colors = defs[i].colorDefIDs.Count > 0 ? defs[i].colorDefIDs[0] : new List<string>();
				info.color1DefID = colors.Count > 0 ? colors[0] : "-1";
				info.color2DefID = colors.Count > 1 ? colors[1] : "-1";
				info.color3DefID = colors.Count > 2 ? colors[2] : "-1";
				info.color4DefID = colors.Count > 3 ? colors[3] : "-1";
				_bestDressedItems.Add(info);
			}
		}
		if (inSortTag == null)
		{
			return new List<AvatarAccessoryInfo>(_bestDressedItems);
		}
		return _bestDressedItems.FindAll(info => HasAvatarSortTag(info, inSortTag));
	}

	/// <summary>
	/// How many of inInfos are accessories carrying inSortTag.
	/// </summary>
	public static int GetAvatarItemCountWithSortTag(List<PurchasedItemInfo> inInfos, string inSortTag)
	{
		return inInfos.FindAll(info => HasAvatarSortTag(info as AvatarAccessoryInfo, inSortTag)).Count;
	}

	/// <summary>
	/// The local user's den items that carry inSortTag.
	/// </summary>
	public static List<DenAccessoryInfo> GetDenItems(string inSortTag)
	{
		return UserInfo.Me.User.denAccessories.FindAll(info => HasDenSortTag(info, inSortTag));
	}

	/// <summary>
	/// How many of inInfos are den items carrying inSortTag.
	/// </summary>
	public static int GetDenItemCountWithSortTag(List<PurchasedItemInfo> inInfos, string inSortTag)
	{
		return inInfos.FindAll(info => HasDenSortTag(info as DenAccessoryInfo, inSortTag)).Count;
	}

	private static bool HasAvatarSortTag(AvatarAccessoryInfo inInfo, string inSortTag)
	{
		AvatarAccessoryDef def = inInfo == null ? null : inInfo.def as AvatarAccessoryDef;
		return def != null && def.sortTags.Contains(inSortTag);
	}

	private static bool HasDenSortTag(DenAccessoryInfo inInfo, string inSortTag)
	{
		DenAccessoryDef def = inInfo == null ? null : inInfo.def as DenAccessoryDef;
		return def != null && def.sortTags.Contains(inSortTag);
	}

	/// <summary>
	/// Loads the customizer's backdrop, whose bundle path the global chart row inDefID holds, under
	/// inParent.
	/// </summary>
	public static void LoadCustomizerEnvironment(string inDefID, Transform inParent)
	{
		string path = GlobalChartData.GetStringWithDefID(inDefID);
		GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.InstantiateBundledAssetAtPath<GameObject>(path, delegate(GameObject inEnvironment)
		{
			if (inEnvironment == null || inParent == null)
			{
				return;
			}
			inEnvironment.transform.parent = inParent;
			inEnvironment.transform.localPosition = Zero;
			inEnvironment.transform.localRotation = Identity;
			inEnvironment.transform.localScale = One;
			inEnvironment.SetLayerRecursively(inParent.gameObject.layer);
		}));
	}

	/// <summary>
	/// Loads the image row's texture into inTexture, then calls inCallback.
	/// </summary>
	public static void SetIconUsingImageDef(ImageDef inImageDef, UITexture inTexture, EImageQuality inQuality = EImageQuality.HQ, Action inCallback = null, bool inStayLoaded = false)
	{
		if (inImageDef == null)
		{
			return;
		}
		QualityLevel quality = inQuality == EImageQuality.LQ ? QualityLevel.Low : QualityLevel.High;
		GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture>(inImageDef.fullBundleID, delegate(Texture inLoaded)
		{
			if (inTexture != null && inLoaded != null)
			{
				inTexture.mainTexture = inLoaded;
			}
			if (inCallback != null)
			{
				inCallback();
			}
		}, null, quality, inStayLoaded));
	}

	/// <summary>
	/// SetIconUsingImageDef with the image row's id.
	/// </summary>
	public static void SetIconUsingImageDefID(string inImageDefID, UITexture inTexture, EImageQuality inQuality = EImageQuality.HQ, Action inCallback = null, bool inStayLoaded = false)
	{
		SetIconUsingImageDef(ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inImageDefID), inTexture, inQuality, inCallback, inStayLoaded);
	}

	#region Den
	/// <summary>
	/// How many den items fit in a den at once, wallpaper and flooring included.
	/// </summary>
	public const int DenAccessoriesRoomMax = 100;

	/// <summary>
	/// Tints every renderer under inObject with one colour def (the material's main colour); "-1" or
	/// an unknown def leaves it as it is.
	/// </summary>
	public static void ChangeColor(GameObject inObject, string inColorDefID)
	{
		ColorDef colorDef = string.IsNullOrEmpty(inColorDefID) || inColorDefID == "-1" ? null : ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(inColorDefID, false);
		if (inObject == null || colorDef == null)
		{
			return;
		}
		List<Renderer> renderers = inObject.transform.GetAllChildRenderers();
		for (int i = 0; i < renderers.Count; i++)
		{
			renderers[i].material.color = colorDef.primaryColor;
		}
	}

	/// <summary>
	/// Every transform named inName among inTransform and all below it, in depth-first order.
	/// </summary>
	public static List<Transform> FindChildrenByName(this Transform inTransform, string inName)
	{
		List<Transform> found = new List<Transform>();
		AddChildrenByName(inTransform, inName, found);
		return found;
	}

	private static void AddChildrenByName(Transform inTransform, string inName, List<Transform> inFound)
	{
		if (inTransform.name == inName)
		{
			inFound.Add(inTransform);
		}
		foreach (Transform child in inTransform)
		{
			AddChildrenByName(child, inName, inFound);
		}
	}

	#endregion

	/// <summary>
	/// Launches a mini-game: joins it on the server and goes to its level, remembering the level to
	/// come back to when the game exits.
	/// </summary>
	public static void LoadMiniGame(MiniGameDef inMiniGameDef)
	{
		LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inMiniGameDef.levelRef);
		if (levelDef == null)
		{
			Dbg.LogError("LoadMiniGame: no level " + inMiniGameDef.levelRef + " for mini-game " + inMiniGameDef.defID);
			return;
		}

		MiniGameBase.launchedMiniGameDef = inMiniGameDef;
		MiniGameBase.returnLevelID = SingletonManagerBase<LevelManager>.instance.currentLevelID;

		MinigameXtHandler.Join(inMiniGameDef);
		WindowManager.CloseAll();
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(levelDef.defID);
	}

	/// <summary>
	/// Whether a screen position (e.g. Input.mousePosition) lies inside the screen.
	/// </summary>
	public static bool PointOnScreen(Vector3 inScreenPos)
	{
		return inScreenPos.x >= 0f && inScreenPos.x < Screen.width && inScreenPos.y >= 0f && inScreenPos.y < Screen.height;
	}

	/// <summary>
	/// Sets the x and y of a vector in place, keeping its z.
	/// </summary>
	public static void SetXY(this ref Vector3 inVector, float inX, float inY)
	{
		inVector.x = inX;
		inVector.y = inY;
	}

	#region Misc
	/// <summary>
	/// A copy of inOriginal of its own type, as Instantiate makes it.
	/// </summary>
	public static T Instantiate<T>(T inOriginal) where T : UnityEngine.Object
	{
		return UnityEngine.Object.Instantiate(inOriginal);
	}

	/// <summary>
	/// Today's date as one comparable number, yyyyMMdd: 15 March 2024 gives 20240315.
	/// </summary>
	public static int DateToInt()
	{
		System.DateTime today = GetDate();
		return today.Year * 10000 + today.Month * 100 + today.Day;
	}

	/// <summary>
	/// The height the UI root is laid out at on this platform: the screen's own height.
	/// </summary>
	public static int GetRootResolution()
	{
		return Screen.height;
	}

	/// <summary>
	/// The tweens of tween group inTweenGroup on inTransform and everything below it.
	/// </summary>
	public static List<UITweener> GetAllChildUITweeners(this Transform inTransform, int inTweenGroup)
	{
		List<UITweener> tweens = new List<UITweener>();
		foreach (UITweener tween in inTransform.GetComponentsInChildren<UITweener>(true))
		{
			if (tween.tweenGroup == inTweenGroup)
			{
				tweens.Add(tween);
			}
		}
		return tweens;
	}

	/// <summary>
	/// Queues the push-notification offer unless the player has already seen it (bit 7 of user var
	/// "20515", set when that popup closes).
	/// </summary>
	public static void QueueRegisterForNotificationsPopupIfNeverSeen()
	{
		if (!UserInfo.Me.GetUserVarBit("20515", 7))
		{
			WindowManager.QueuePopup("UI_Popup_RegisterForNotifications");
		}
	}
	#endregion

	/// <summary>
	/// Frees a texture or other asset that was loaded for a while (a mail card option's picture).
	/// </summary>
	public static void Unload(UnityEngine.Object inAsset)
	{
		Resources.UnloadAsset(inAsset);
	}

	/// <summary>
	/// The name to show for a user known only by name and name status, as
	/// UserInfo.GetUserName(true) gives it: a name not yet approved shows as its placeholder text.
	/// </summary>
	public static string GetDisplayUserName(string inUserName, UserNameStatus inUserNameStatus)
	{
		if (inUserNameStatus == UserNameStatus.DiscoveringJamaa)
		{
			return LocalizationChartData.GetString("20970");
		}
		if (inUserNameStatus == UserNameStatus.NewJammer)
		{
			return LocalizationChartData.GetString("2525");
		}
		return inUserName;
	}

	/// <summary>
	/// Whether the user is on the player's buddy list; no user is no buddy.
	/// </summary>
	public static bool IsBuddy(UserInfo inUserInfo)
	{
		return inUserInfo != null && SingletonManagerBase<BuddyManager>.instance.IsBuddy(inUserInfo.UserName);
	}

	#region Local files
	private static string LocalFilePath(string inName)
	{
		return Path.Combine(persistentDataPath, inName);
	}

	/// <summary>
	/// Writes inBytes to the file inName in the game's own data folder, replacing it.
	/// </summary>
	public static void Save(string inName, byte[] inBytes)
	{
		File.WriteAllBytes(LocalFilePath(inName), inBytes);
	}

	/// <summary>
	/// The bytes of the file inName in the game's own data folder; null when there is none.
	/// </summary>
	public static byte[] Load(string inName)
	{
		string path = LocalFilePath(inName);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	/// <summary>
	/// Deletes the file inName from the game's own data folder; false when there was none.
	/// </summary>
	public static bool Delete(string inName)
	{
		string path = LocalFilePath(inName);
		if (!File.Exists(path))
		{
			return false;
		}
		File.Delete(path);
		return true;
	}
	#endregion

	/// <summary>
	/// Stops the camera drawing the named layer.
	/// </summary>
	public static void LayerCullingHide(this Camera inCamera, string inLayerName)
	{
		inCamera.cullingMask &= ~(1 << LayerMask.NameToLayer(inLayerName));
	}

	#region Store
	/// <summary>
	/// A number rounded to a whole one, with thousands separators: 12500 gives "12,500".
	/// </summary>
	public static string FormatNumber(double inNumber)
	{
		return inNumber.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Shows the gem or the sapphire icon on inSprite.
	/// </summary>
	public static void SetCurrencyIcon(CurrencyType inType, UISprite inSprite)
	{
		inSprite.spriteName = inType == CurrencyType.Sapphires ? "icon_sapphire" : "icon_gem";
	}

	/// <summary>
	/// Shows the icon of the currency the item is sold for.
	/// </summary>
	public static void SetCurrencyIcon(PurchasedItemInfo inInfo, UISprite inSprite)
	{
		PurchasableDef def = inInfo.def as PurchasableDef;
		SetCurrencyIcon(def != null ? def.storeCurrencyType : inInfo.currency, inSprite);
	}

	/// <summary>
	/// Puts a UI object under inParent at the parent's origin, scale and layer.
	/// </summary>
	public static void SetParentUI(Transform inChild, Transform inParent)
	{
		inChild.parent = inParent;
		inChild.localPosition = Zero;
		inChild.localRotation = Identity;
		inChild.localScale = One;
		inChild.SetLayer(inParent.gameObject.layer);
	}

	/// <summary>
	/// The renderers under inTransform, itself included.
	/// </summary>
	public static List<Renderer> GetRenderers(Transform inTransform, bool inIncludeInactive)
	{
		return new List<Renderer>(inTransform.GetComponentsInChildren<Renderer>(inIncludeInactive));
	}

	/// <summary>
	/// The mesh colliders under inTransform, itself included.
	/// </summary>
	public static List<MeshCollider> GetAllChildMeshColliders(this Transform inTransform)
	{
		return new List<MeshCollider>(inTransform.GetComponentsInChildren<MeshCollider>(true));
	}

	/// <summary>
	/// The bundle path of an avatar accessory's model, handed to inCallback.
	/// </summary>
	public static IEnumerator GetAvatarAccessoryModelPath(string inDefID, Action<string> inCallback)
	{
		AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
		inCallback(def == null ? string.Empty : def.fullBundleID + "/Model1/");
		yield break;
	}

	/// <summary>
	/// The bundle path of the model that shows a def: an avatar accessory, den item, den or currency.
	/// </summary>
	private static IEnumerator GetModelPath(BaseDef inDef, Action<string> inCallback)
	{
		if (inDef is AvatarAccessoryDef)
		{
			yield return GCR.instance.StartCoroutine(GetAvatarAccessoryModelPath(inDef.defID, inCallback));
		}
		else if (inDef is DenDef)
		{
			inCallback("DenMaquettes/" + ((DenDef)inDef).bundleID + "/Model/");
		}
		else if (inDef is DenAccessoryDef)
		{
			inCallback(((DenAccessoryDef)inDef).fullBundleID + "/Model/");
		}
		else
		{
			BundledDef bundled = inDef as BundledDef;
			inCallback(bundled == null ? string.Empty : bundled.fullBundleID);
		}
	}

	/// <summary>
	/// Shows an item: loads its model under inParent in the item's colours (on inParent's layer when
	/// inSetLayer), or, for an item without a model, its icon picture into inIcon.
	/// </summary>
	public static IEnumerator GetModel(GameObject inParent, UITexture inIcon, BaseDef inDef, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID, bool inSetLayer = true, bool inLowQuality = true, bool inApplyColors = true)
	{
		if (inDef == null || inParent == null)
		{
			yield break;
		}
		string path = string.Empty;
		yield return GCR.instance.StartCoroutine(GetModelPath(inDef, loadedPath => path = loadedPath));
		QualityLevel quality = inLowQuality ? QualityLevel.Low : QualityLevel.High;
		GameObject prefab = null;
		if (path.Length > 0)
		{
			yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(path, loaded => prefab = loaded, null, quality));
		}
		if (prefab == null || inParent == null)
		{
			BundledDef bundled = inDef as BundledDef;
			if (inIcon != null && bundled != null)
			{
				yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture2D>(bundled.fullBundleID + "/Icon", loaded => inIcon.mainTexture = loaded, null, quality));
			}
			yield break;
		}
		GameObject model = (GameObject)Instance(prefab);
		model.name = prefab.name;
		model.transform.parent = inParent.transform;
		model.transform.localPosition = Zero;
		model.transform.localRotation = Identity;
		model.transform.localScale = One;
		if (inSetLayer)
		{
			SetLayerRecursively(model, inParent.layer);
		}
		if (inApplyColors)
		{
			TransExtensions.SplitAllMaterials(model.transform);
			ChangeColor(model, inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID);
		}
	}

	/// <summary>
	/// Shows an owned item in its own colours (see the def form); inCallback gets inParent.
	/// </summary>
	public static IEnumerator GetModel(GameObject inParent, UITexture inIcon, PurchasedItemInfo inInfo, bool inSetLayer, bool inLowQuality, bool inApplyColors, Action<GameObject> inCallback)
	{
		string c1 = "-1", c2 = "-1", c3 = "-1", c4 = "-1";
		AvatarAccessoryInfo avAcc = inInfo as AvatarAccessoryInfo;
		DenAccessoryInfo denAcc = inInfo as DenAccessoryInfo;
		if (avAcc != null)
		{
			c1 = avAcc.color1DefID; c2 = avAcc.color2DefID; c3 = avAcc.color3DefID; c4 = avAcc.color4DefID;
		}
		else if (denAcc != null)
		{
			c1 = denAcc.color1DefID; c2 = denAcc.color2DefID; c3 = denAcc.color3DefID; c4 = denAcc.color4DefID;
		}
		yield return GCR.instance.StartCoroutine(GetModel(inParent, inIcon, inInfo.def, c1, c2, c3, c4, inSetLayer, inLowQuality, inApplyColors));
		if (inCallback != null)
		{
			inCallback(inParent);
		}
	}

	/// <summary>
	/// Colours every renderer under inObject: colour def n goes to the material's "_Colorn"; "-1" or
	/// an unknown def leaves that colour as it is.
	/// </summary>
	public static void ChangeColor(GameObject inObject, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID)
	{
		if (inObject == null)
		{
			return;
		}
		string[] colorDefIDs = { inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID };
		Renderer[] renderers = inObject.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < colorDefIDs.Length; i++)
		{
			if (string.IsNullOrEmpty(colorDefIDs[i]) || colorDefIDs[i] == "-1")
			{
				continue;
			}
			ColorDef colorDef = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(colorDefIDs[i], false);
			if (colorDef == null)
			{
				continue;
			}
			foreach (Renderer renderer in renderers)
			{
				renderer.material.SetColor("_Color" + (i + 1), colorDef.primaryColor);
			}
		}
	}

	/// <summary>
	/// Steps to the next (inNext) or previous colour set of the def, wrapping round, and colours
	/// inObject with it; outIndex gets the new set's index. -1 stepped forward gives the first set.
	/// </summary>
	public static void ChangeColor(GameObject inObject, PurchasableDef inDef, int inIndex, out int outIndex, bool inNext)
	{
		List<List<string>> sets = null;
		if (inDef is AvatarAccessoryDef)
		{
			sets = ((AvatarAccessoryDef)inDef).colorDefIDs;
		}
		else if (inDef is DenAccessoryDef)
		{
			sets = ((DenAccessoryDef)inDef).colorDefIDs;
		}
		outIndex = inIndex;
		if (sets == null || sets.Count == 0)
		{
			return;
		}
		outIndex = ((inNext ? inIndex + 1 : inIndex - 1) % sets.Count + sets.Count) % sets.Count;
		List<string> set = sets[outIndex];
		ChangeColor(inObject, set.Count > 0 ? set[0] : "-1", set.Count > 1 ? set[1] : "-1", set.Count > 2 ? set[2] : "-1", set.Count > 3 ? set[3] : "-1");
	}

	/// <summary>
	/// Spawns a UI avatar for inInfo under inParent at its origin (on inParent's layer when
	/// inSetLayer), in high or low quality, and hands it to inCallback.
	/// </summary>
	public static IEnumerator SpawnAvatar(ActorInfo inInfo, Transform inParent, bool inHighQuality, bool inSetLayer, Action<ActorBase> inCallback)
	{
		yield return GCR.instance.StartCoroutine(SpawnActor("22087", inInfo, inParent, inHighQuality, inSetLayer, inCallback));
	}

	/// <summary>
	/// Spawns a pet for inInfo under inParent, as SpawnAvatar does.
	/// </summary>
	public static IEnumerator SpawnPet(PetInfo inInfo, Transform inParent, bool inHighQuality, bool inSetLayer, Action<ActorBase> inCallback)
	{
		yield return GCR.instance.StartCoroutine(SpawnActor("27873", inInfo, inParent, inHighQuality, inSetLayer, inCallback));
	}

	private static IEnumerator SpawnActor(string inActorPrefabDefID, ActorInfo inInfo, Transform inParent, bool inHighQuality, bool inSetLayer, Action<ActorBase> inCallback)
	{
		ActorBase actor = null;
		yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait(inActorPrefabDefID, inInfo, Zero, Identity, spawned => actor = spawned));
		if (actor != null)
		{
			actor.transform.parent = inParent;
			actor.transform.localPosition = Zero;
			actor.transform.localRotation = Identity;
			actor.transform.localScale = One;
			if (inSetLayer)
			{
				actor.transform.SetLayer(inParent.gameObject.layer);
			}
		}
		if (inCallback != null)
		{
			inCallback(actor);
		}
	}

	/// <summary>
	/// Asks the server to sell the def to the player, in the colour set inColorIndex: clothing
	/// ("ib"), a den item ("dib") or a den ("drb"). The reply comes as "Network.ib"/"dib"/"drb".
	/// </summary>
	public static void GiveItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex)
	{
		if (inDef is AvatarAccessoryDef)
		{
			ClothingXtHandler.BuyItem(inStoreDefID, inDef.defID, inColorIndex);
		}
		else if (inDef is DenAccessoryDef)
		{
			NetworkManager.MakeRequest("dib", new string[] { inStoreDefID, inDef.defID, inColorIndex.ToString() }, true, false, true);
		}
		else if (inDef is DenDef)
		{
			NetworkManager.MakeRequest("drb", new string[] { inStoreDefID, inDef.defID }, true, false, true);
		}
		else
		{
			Dbg.LogError("GiveItem: cannot sell " + inDef.defName);
		}
	}

	/// <summary>
	/// A guest who wants sapphires is asked to create an account first.
	/// </summary>
	public static void OnSapphireUpsellWindowDownloaded(UIWindow inWindow)
	{
		UI_Window_Upsell upsell = inWindow as UI_Window_Upsell;
		if (upsell != null)
		{
			GCR.instance.StartCoroutine(upsell.Setup(UI_Window_Upsell.ETYPE.CREATEACCOUNT, UI_Window_Upsell.ECreateAccountFocus.JOURNAL));
		}
	}
	#endregion
}
