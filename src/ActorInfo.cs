using System.Collections.Generic;

/// <summary>
/// The data of an actor that a player owns (an avatar or a pet): its def, look, name, owner and
/// what it shows over its head. The actors built from it register here, so a change to the data
/// can be pushed to every one of them.
/// </summary>
public class ActorInfo : PurchasedItemInfo
{
	public UserInfo userInfo;

	public string colorBody1DefID;
	public string colorBody2DefID;
	public string colorPatternDefID;
	public string colorEyeDefID;
	public string patternDefID;
	public string eyeDefID;
	public bool hasEyelashes;

	public EnvironmentType currEnviroType;

	public AvatarEmoteDef activeEmote;
	public AvatarEmoteDef persistentEmote;
	public int persistentEmoteData;
	public MiniGameDef hostPvpDef;

	protected string _localizedName;

	private string _defID;
	private readonly List<AvatarAccessoryInfo> _equippedAccessories = new List<AvatarAccessoryInfo>();
	private readonly List<ActorBase> _registeredActors = new List<ActorBase>();

	/// <summary>
	/// The AvatarDef id. Setting it also sets def, so the item side (shop, recycling) sees the
	/// actor's def.
	/// </summary>
	public string defID
	{
		get { return _defID; }
		set
		{
			_defID = value;
			def = string.IsNullOrEmpty(value) ? null : ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(value, true);
		}
	}

	/// <summary>
	/// The actor's name. A made-up name is kept as its three name parts' ids joined by '|'
	/// (AvatarXtHandler's rename): it reads as the name window writes it, the third part in the
	/// second's gender.
	/// </summary>
	public string LocalizedName
	{
		get
		{
			string[] parts = _localizedName == null ? null : _localizedName.Split('|');
			LocalizationDef second = parts != null && parts.Length == 3 ? ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(parts[1], false) : null;
			LocalizationDef third = second != null ? ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(parts[2], false) : null;
			if (third == null)
			{
				return _localizedName;
			}
			return LocalizationChartData.GetString(parts[0]) + " " + LocalizationChartData.GetString(second.defID) + third.GetAsMaleOrFemale(second.IsFemale);
		}
		set { _localizedName = value; }
	}

	/// <summary>
	/// An info made for an owned actor starts with an empty def id until the server sends its data.
	/// </summary>
	public bool HasData
	{
		get { return !string.IsNullOrEmpty(_defID); }
	}

	public string userName
	{
		get { return userInfo != null ? userInfo.GetUserName(false) : null; }
	}

	public List<AvatarAccessoryInfo> EquippedAccessories
	{
		get { return GetEquippedAccessories(); }
	}

	protected virtual List<AvatarAccessoryInfo> GetEquippedAccessories()
	{
		return _equippedAccessories;
	}

	/// <summary>
	/// Marks the accessory as worn by this actor in its current environment.
	/// </summary>
	public void EquipAccessoryWithInfo(AvatarAccessoryInfo inInfo)
	{
		inInfo.SetEquipped(invId, currEnviroType, true);
		if (!_equippedAccessories.Contains(inInfo))
		{
			_equippedAccessories.Add(inInfo);
		}
	}

	/// <summary>
	/// A text form of the info; actors that have none give an empty string.
	/// </summary>
	public virtual string ToBase64String(List<AvatarAccessoryInfo> forcedAccList = null)
	{
		return string.Empty;
	}

	public void RegisterActor(ActorBase inActor)
	{
		if (!_registeredActors.Contains(inActor))
		{
			_registeredActors.Add(inActor);
		}
	}

	public void UnregisterActor(ActorBase inActor)
	{
		_registeredActors.Remove(inActor);
	}

	/// <summary>
	/// Rebuilds every live actor made from this info with the info's current data.
	/// </summary>
	public void ApplyChangesToRegisteredActors()
	{
		// A copy is walked, because each update unregisters the actor and registers it again.
		foreach (ActorBase actor in _registeredActors.ToArray())
		{
			if (actor != null)
			{
				actor.UpdateAvatarInfo(this);
			}
			else
			{
				_registeredActors.Remove(actor);
			}
		}
	}
}
