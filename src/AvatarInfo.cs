/*
 * Represents one player or NPC avatar's look and links it to its owning UserInfo. Factory methods
 * build avatars from chart defs, from random picks, or from an existing user's inventory, and give
 * temporary avatars descending negative IDs. ToBase64String packs the look fields and equipped
 * accessories into a binary base64 string, and FromBase64String unpacks them in the same field
 * order, so the two must change together. The pet region stores the current pet's inventory ID and
 * checks it against the owner's pets on each read.
 */
using System;
using System.IO;
using System.Collections.Generic;


public class AvatarInfo : ActorInfo
{
	/// <summary>
	/// Cache for Def, reused only while its defID still matches the inherited defID.
	/// </summary>
	private AvatarDef _def = null;
	private string _treasureHuntID = null;
	
	/// <summary>
	/// Inventory ID of the selected pet; null means no pet is selected.
	/// </summary>
	private int? _currentPetID = null;


	protected AvatarInfo(int inInvId) : base()
	{
		invId = inInvId;
	}

	public AvatarDef Def
	{
		// Looks the def up again whenever defID has changed. If the chart returns null, the
		// earlier cached def, possibly for another defID, is returned unchanged.
		get
		{
			if (_def != null && _def.defID == defID)
			{
				return _def;
			}

			AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(defID) as AvatarDef;
			if (def != null)
			{
				_def = def;
			}
			return _def;
		}
	}

	/// <summary>
	/// Returns null when the user name is unknown; otherwise returns whatever the user's own lookup
	/// gives, which may itself be null.
	/// </summary>
	public static AvatarInfo GetByUserNameAndId(string userName, int inAvatarId)
	{
		UserInfo userInfo = UserInfo.GetByUserName(userName);
		if (userInfo != null)
		{
			return userInfo.GetAvatarByInvId(inAvatarId);
		}
		return null;
	}

	/// <summary>
	/// NPC owners get user IDs -5000, -5001 and so on, one per CreateNPC call.
	/// </summary>
	private static int _npcUserID = -5000;
	/// <summary>
	/// Shared by every temporary avatar factory and Clone: the first avatar gets -100000, the next
	/// -100001, and so on. The counter is static and is never reset here.
	/// </summary>
	private static int __tempIdCounter = -100000;

	public static AvatarInfo CreateRandom()
	{
		AvatarInfo info = new AvatarInfo(__tempIdCounter--);
		info.SetRandomDef();
		info.SetRandomLook();
		// The name is the ID as text, for example "-100000".
		info._localizedName = info.invId.ToString();
		return info;
	}

	public static AvatarInfo CreateNPC(string inName, string inAvatarDefID)
	{
		// Each NPC gets its own moderated UserInfo, so it has an owner just like a player avatar.
		// inAvatarDefID must name an existing AvatarDef.
		UserInfo info = UserInfo.Create(inName, UserNameStatus.Moderated, _npcUserID--);
		AvatarInfo avatarInfo = CreateDefault(inAvatarDefID);
		avatarInfo.userInfo = info;
		info.AddAvatar(avatarInfo);
		return avatarInfo;
	}
	
	public static AvatarInfo CreateAvatar(UserInfo inUser, int inInvId)
	{
		// Returns the user's existing avatar with this ID if there is one, so repeated calls do
		// not add duplicates. A new avatar starts with an empty defID until it is filled in.
		AvatarInfo info = inUser.GetAvatarByInvId(inInvId);
		if (info == null)
		{
			info = new AvatarInfo(inInvId);
			info.defID = string.Empty;
			info.userInfo = inUser;
			inUser.AddAvatar(info);
		}
		return info;
	}

	public static AvatarInfo CreateDefault(string inAvatarDefID)
	{
		AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inAvatarDefID) as AvatarDef;
		if (def != null)
		{
			return CreateDefault(def);
		}
		return null;
	}

	/// <summary>
	/// Copies the def's default colors, eye and pattern, turns eyelashes off, and names the avatar
	/// from the def's localized name.
	/// </summary>
	public static AvatarInfo CreateDefault(AvatarDef inDef)
	{
		AvatarInfo info = new AvatarInfo(__tempIdCounter--);
		info.DefaultLook(inDef);
		info.LocalizedName = LocalizationChartData.GetString(inDef.localizedNameID);
		return info;
	}

	/// <summary>
	/// Copies only the def and look fields to a new temporary ID. The initializer does not copy the
	/// name, owner or pet, and accessories are read through the owner by GetEquippedAccessories.
	/// </summary>
	public AvatarInfo Clone()
	{
		return new AvatarInfo(__tempIdCounter--)
		{
			defID = defID,
			colorBody1DefID = colorBody1DefID,
			colorBody2DefID = colorBody2DefID,
			colorPatternDefID = colorPatternDefID,
			colorEyeDefID = colorEyeDefID,
			patternDefID = patternDefID,
			eyeDefID = eyeDefID,
			hasEyelashes = hasEyelashes,
		};
	}

	/// <summary>
	/// Sets the same fields as Clone, on a new temporary ID.
	/// </summary>
	public AvatarInfo CloneWithoutAccessories()
	{
		return new AvatarInfo(__tempIdCounter--)
		{
			defID = defID,
			colorBody1DefID = colorBody1DefID,
			colorBody2DefID = colorBody2DefID,
			colorPatternDefID = colorPatternDefID,
			colorEyeDefID = colorEyeDefID,
			patternDefID = patternDefID,
			eyeDefID = eyeDefID,
			hasEyelashes = hasEyelashes,
		};
	}

	public void SetRandomDef()
	{
		// Picks from the defs that the chart reports as available.
		AvatarDef rndDef = ChartDataObject<AvatarDef, AvatarChartData>.instance.GetRandomAvailableAvatarDef();
		defID = rndDef.defID;
	}

	public void SetRandomLook()
	{
		colorBody1DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorBody2DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorPatternDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorEyeDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		patternDefID = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetRandomDef().defID;
		eyeDefID = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetRandomDef().defID;
		// Range with int arguments excludes the upper bound, so this yields 0 or 1, an even chance
		// of eyelashes.
		hasEyelashes = UnityEngine.Random.Range(0, 2) != 0;
	}

	public void DefaultLook(AvatarDef inAvatarDef)
	{
		defID = inAvatarDef.defID;
		colorBody1DefID = inAvatarDef.colorBody1DefID;
		colorBody2DefID = inAvatarDef.colorBody2DefID;
		colorPatternDefID = inAvatarDef.colorPatternDefID;
		colorEyeDefID = inAvatarDef.colorEyeDefID;
		eyeDefID = inAvatarDef.defaultEyeDefID;
		patternDefID = inAvatarDef.defaultPatternDefID;
		hasEyelashes = false;
	}

	public string TreasureHuntID
	{
		get
		{
			return _treasureHuntID;
		}
		set
		{
			_treasureHuntID = value;
		}
	}

	public bool IsOnTreasureHunt
	{
		// Both null and empty count as not being on a hunt.
		get { return !string.IsNullOrEmpty(_treasureHuntID); }
	}

	/// <summary>
	/// Scans the owner's accessory list for items equipped on this avatar's invId in the current
	/// environment. Returns null rather than an empty list when there is no owner or no list;
	/// ToBase64String turns that null into an empty list.
	/// </summary>
	protected override List<AvatarAccessoryInfo> GetEquippedAccessories()
	{
		if (userInfo != null && userInfo.avatarAccessories != null)
		{
			List<AvatarAccessoryInfo> list = new List<AvatarAccessoryInfo>();
			for (int i = 0; i < userInfo.avatarAccessories.Count; i++)
			{
				AvatarAccessoryInfo accessory = userInfo.avatarAccessories[i];
				if (accessory.IsEquipped(invId, currEnviroType))
				{
					list.Add(accessory);
				}
			}
			return list;
		}
		return null;
	}
	
		/// <summary>
	/// There is no from string for the avatar info.
	/// The purpose of this method is to save a userInfo avatar 
	/// inventory state for simplistic management reference srv pretty url requests.
	/// </summary>
	/// <returns>The a base64 encoded string version of this Avatar Info.</returns>
	public override string ToBase64String(List<AvatarAccessoryInfo> forcedAccList = null)
	{
		// Layout: a length-prefixed UTF-8 name, seven Int32 IDs, one bool byte, one count byte,
		// then five Int32 values per accessory, all little-endian. A 3-character ASCII name with
		// no accessories gives 4 + 28 + 1 + 1 = 34 bytes, which base64 encodes as 48 characters.
		MemoryStream ms = new MemoryStream();
		BinaryWriter wtr = new BinaryWriter(ms);
		
		// If any field is missing, the method returns an empty string instead of a partial record.
		if( this.LocalizedName		== null
		 || this.defID				== null
		 || this.colorBody1DefID	== null
		 || this.colorBody2DefID	== null
		 || this.colorPatternDefID	== null
		 || this.colorEyeDefID		== null
		 || this.eyeDefID			== null
		 || this.patternDefID		== null  )
		{
			Dbg.LogWarning("Can't convert avInfo to string. data is incomplete");
			return string.Empty;	// this happens in AccountCreate._LogInNewUser sometimes
		}
			
		
		wtr.Write(this.LocalizedName);	// String
		// Every ID must be a decimal integer string, because int.Parse throws FormatException
		// otherwise.
		wtr.Write(int.Parse(this.defID));	// Int32
		wtr.Write(int.Parse(this.colorBody1DefID));	// Int32
		wtr.Write(int.Parse(this.colorBody2DefID));	// Int32
		wtr.Write(int.Parse(this.colorPatternDefID));	// Int32
		wtr.Write(int.Parse(this.colorEyeDefID));	// Int32
		wtr.Write(int.Parse(this.eyeDefID));		// Int32
		wtr.Write(int.Parse(this.patternDefID));	// Int32
		wtr.Write(this.hasEyelashes);	// Bool
		
		List<AvatarAccessoryInfo> accessories = new List<AvatarAccessoryInfo>();
		// A list passed in by the caller replaces the avatar's own equipped accessories in the
		// output.
		if(forcedAccList == null)
		{
			accessories = this.GetEquippedAccessories() ?? accessories;
		}
		else
		{
			accessories = forcedAccList;
		}
		
		// The count takes one byte, so the reader sees a value from 0 to 255.
		wtr.Write((byte)accessories.Count);	// Byte
		for(int i=0;i<accessories.Count;i++)
		{
			wtr.Write(int.Parse(accessories[i].def.defID));	// Int32
			wtr.Write(int.Parse(accessories[i].color1DefID));	// Int32
			wtr.Write(int.Parse(accessories[i].color2DefID));	// Int32
			wtr.Write(int.Parse(accessories[i].color3DefID));	// Int32
			wtr.Write(int.Parse(accessories[i].color4DefID));	// Int32
		}
		return Convert.ToBase64String(ms.ToArray());
	}
	
	
			/// <summary>
	/// There is no from string for the avatar info.
	/// The purpose of this method is to load a userInfo avatar 
	/// inventory state for simplistic management reference srv pretty url requests.
	/// Deserialize a base 64 string back into a AvatarInfo.
	/// </summary>
	/// <returns>The base64 string.</returns>
	/// <param name="inString">An encoded avatarinfo base64 string.</param>
	/// <param name="outAccessories">Out list of accessories that are equipped with this avatar.</param>
	public static AvatarInfo FromBase64String(string inString, out List<AvatarAccessoryInfo> outAccessories)
	{
		// Must read the fields in exactly the order ToBase64String writes them. Invalid base64
		// throws FormatException, and a buffer that is too short throws EndOfStreamException.
		MemoryStream ms = new MemoryStream(Convert.FromBase64String(inString));
		BinaryReader rdr = new BinaryReader(ms);
		
		// Every decoded avatar gets ID -999 and is not attached to a user, so its accessories are
		// returned through outAccessories instead.
		AvatarInfo ai = new AvatarInfo(-999);
		
		ai.LocalizedName = rdr.ReadString();
		ai.defID = rdr.ReadInt32().ToString();
		ai.colorBody1DefID = rdr.ReadInt32().ToString();
		ai.colorBody2DefID = rdr.ReadInt32().ToString();
		ai.colorPatternDefID = rdr.ReadInt32().ToString();
		ai.colorEyeDefID = rdr.ReadInt32().ToString();
		ai.eyeDefID = rdr.ReadInt32().ToString();
		ai.patternDefID = rdr.ReadInt32().ToString();
		ai.hasEyelashes = rdr.ReadBoolean();
		
		outAccessories = new List<AvatarAccessoryInfo>();
		
		// num accessories
		int numAccessories = (int)rdr.ReadByte();
		for(int i=0;i<numAccessories;i++)
		{
			AvatarAccessoryInfo aai = new AvatarAccessoryInfo();
			// An accessory ID that is missing from the chart leaves def null; its colors are still
			// read, so the stream stays aligned.
			aai.def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(rdr.ReadInt32().ToString()) as AvatarAccessoryDef;
			aai.color1DefID = rdr.ReadInt32().ToString();
			aai.color2DefID = rdr.ReadInt32().ToString();
			aai.color3DefID = rdr.ReadInt32().ToString();
			aai.color4DefID = rdr.ReadInt32().ToString();
			outAccessories.Add(aai);
		}

		return ai;
	}
	

	#region Pets

	/// <summary>
	/// Returns null when there is no owner. Otherwise it first lets the owner create test pets,
	/// then returns the stored ID, which may be null.
	/// </summary>
	private int? CurrentPetID
	{
		get
		{
			if(this.userInfo == null) return null;
			
			this.userInfo.CreateTestPetsIfNeeded();
			
			return _currentPetID;
		}
		set
		{
			_currentPetID = value;
		}
	}
	
	/// <summary>
	/// Selects only a pet the owner actually has, and userInfo must be set. On failure the previous
	/// selection stays.
	/// </summary>
	public bool SetCurrentPetWithID(int inPetInvID)
	{
		PetInfo petInfo = userInfo.GetPetWithInvId(inPetInvID);
		if(petInfo != null)
		{
			// success
			_currentPetID = inPetInvID;	
			return true;
		}

		// failed
		return false;
	}
	
	public PetInfo CurrentPetInfo
	{
		get
		{
			if(!CurrentPetID.HasValue) return null;
			
			// The pet is looked up on every read, so a pet that has left the owner's list is
			// detected here.
			PetInfo petInfo = userInfo.GetPetWithInvId(CurrentPetID.Value);
			
			// When the stored ID no longer matches an owned pet, it is cleared so later reads
			// return null early.
			if (petInfo != null) 
			{ 
				return petInfo; 
			}

			// clear
			CurrentPetID = null;
			return null;
		}
	}
	
	
	#endregion

}
