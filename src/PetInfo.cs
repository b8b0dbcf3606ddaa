/// <summary>
/// Holds one pet's look, using the same ActorInfo fields and AvatarDef charts as avatars. Pets come
/// from server data through the public constructor, or are built locally as random or def-default
/// pets. Local pets get temporary negative IDs from their own counter, which starts at -100000 like
/// AvatarInfo's, so a pet and an avatar can share a temporary ID.
/// </summary>
public class PetInfo : ActorInfo
{
	
	//--------------------------------------------
	
	public PetInfo( int inPetInvId, string inPetDefId, string inPetName, string inColorBody1DefId, string inColorBody2DefId, string inColorEyeDefId, string inEyeDefId )
	{
		// This constructor does not assign the pattern, pattern color or eyelashes.
		invId			= inPetInvId;
		defID			= inPetDefId;
		colorBody1DefID	= inColorBody1DefId;
		colorBody2DefID	= inColorBody2DefId;
		colorEyeDefID	= inColorEyeDefId;
		eyeDefID		= inEyeDefId;
	}

	//--------------------------------------------
	//--------------------------------------------

	protected PetInfo(int inInvId) : base()
	{
		invId = inInvId;
	}
	
	private static int __tempIdCounter = -100000;

	public static PetInfo CreateRandom()
	{
		PetInfo info = new PetInfo(__tempIdCounter--);
		info.SetRandomDef();
		info.SetRandomLook();
		info._localizedName = info.invId.ToString();
		return info;
	}

	public void SetRandomDef()
	{
		AvatarDef rndDef = ChartDataObject<AvatarDef, AvatarChartData>.instance.GetRandomAvailablePetDef();
		defID = rndDef.defID;
	}

	public void SetRandomLook()
	{
		colorBody1DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorBody2DefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorPatternDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		colorEyeDefID = ChartDataObject<ColorDef, ColorChartData>.GetRandomDef().defID;
		// Eye and eyelashes are left unchanged, and the pattern is a fixed ID rather than a random
		// one.
		patternDefID = "1990"; 
	}

	public static PetInfo CreateDefault(string inAvatarDefID)
	{
		AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inAvatarDefID) as AvatarDef;
		if (def != null)
		{
			return CreateDefault(def);
		}
		return null;
	}

	/// <summary>
	/// Follows the same steps as AvatarInfo.CreateDefault but uses the pet counter.
	/// </summary>
	public static PetInfo CreateDefault(AvatarDef inDef)
	{
		PetInfo info = new PetInfo(__tempIdCounter--);
		info.DefaultLook(inDef);
		info.LocalizedName = LocalizationChartData.GetString(inDef.localizedNameID);
		return info;
	}
	
	public void DefaultLook(AvatarDef inPetDef)
	{
		defID = inPetDef.defID;
		colorBody1DefID = inPetDef.colorBody1DefID;
		colorBody2DefID = inPetDef.colorBody2DefID;
		colorPatternDefID = inPetDef.colorPatternDefID;
		colorEyeDefID = inPetDef.colorEyeDefID;
		eyeDefID = inPetDef.defaultEyeDefID;
		patternDefID = inPetDef.defaultPatternDefID;
		hasEyelashes = false;
	}
}
