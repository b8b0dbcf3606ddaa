/*
 * Defines chart-backed definition records and the chart classes that hold them. Each record's
 * LoadEntry calls base.LoadEntry and then reads its own named columns through the inherited Load
 * helpers. Several charts have an Init coroutine that runs after loading and links records across
 * charts: audio defs to their category, accessory colour IDs to ColorChartData colours, and
 * accessory sets to their member accessories. AvatarAccessoryChartData.Init also splits its
 * defList into avatar and pet lists, which changes what later lookups and
 * AvatarAccessorySetChartData.Init see, so the order of these Init calls matters. Some charts
 * build lists from ListChartData by fixed list IDs on first read and keep them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class AchievementsDef : BaseDef
{
    public bool hidden;

    public string imageRef;

    public CurrencyType rewardType;

    public int rewardAmount;

    public string localizedName;

    public string localizedRefNew;

    public string localizedRefInProgress;

    public string localizedRefCompleted;

    public int targetValueInt;

    public float targetValueFloat;

    public string argument;

    public string actionRef;

    //-- Constructors -----------------------------------------------
    public AchievementsDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        // Base columns are loaded before this record's own, and every LoadEntry in this document
        // follows the same order.
        base.LoadEntry();
        
        hidden = LoadBool("Hidden", false);
        imageRef = LoadString("ImageRef");
        // An int-to-enum cast accepts any integer, so a chart value with no matching CurrencyType
        // member still loads and is kept as that raw number.
        rewardType = (CurrencyType)LoadInt("RewardType");
        rewardAmount = LoadInt("RewardAmount");
        localizedName = LoadString("LocalizedName");
        // The chart keys use the prefix "LocalizeRef" while the fields use "localizedRef";
        // renaming either side must keep these exact keys matching the chart columns.
        localizedRefNew = LoadString("LocalizeRefNew");
        localizedRefInProgress = LoadString("LocalizeRefInProgress");
        localizedRefCompleted = LoadString("LocalizeRefCompleted");
        targetValueInt = LoadInt("TargetValueInt");
        targetValueFloat = LoadFloat("TargetValueFloat");
        argument = LoadString("Argument");
        actionRef = LoadString("ActionRef");
    }
}

/// <summary>
/// The second type argument names the class itself, which is how static members used in this
/// document, such as instance and GetDefWithDefID, are reached through each chart class by name.
/// </summary>
public class AchievementsChartData : ChartDataObject<AchievementsDef, AchievementsChartData>
{
    //-- Constructors -----------------------------------------------
    public AchievementsChartData() {}
}

[System.Serializable]
public class AnalyticsDef : BaseDef
{
    public string AnalyticsURI;

    public string AnalyticsParam;

    public bool AnalyticsEvent;

    public bool AnalyticsUseParam;
    
    public bool AnalyticsURIArgument;

    //-- Constructors -----------------------------------------------
    public AnalyticsDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        // The chart columns drop the "Analytics" prefix that the fields carry, so "URI" fills
        // AnalyticsURI, "Param" fills AnalyticsParam, and so on.
        AnalyticsURI = LoadString("URI");
        AnalyticsParam = LoadString("Param");
        AnalyticsEvent = LoadBool("Event", false);
        AnalyticsUseParam = LoadBool("UseParam", false);
        AnalyticsURIArgument = LoadBool("URIArgument", false);
    }
}

public class AnalyticsChartData : ChartDataObject<AnalyticsDef, AnalyticsChartData>
{
    //-- Constructors -----------------------------------------------
    public AnalyticsChartData() {}
}

[System.Serializable]
public class AudioCategoryDef : BaseDef
{
    public bool alwaysLoaded;

    //--- RUNTIME VALUES ------------
    [System.NonSerialized] public System.Collections.Generic.List<AudioDef> runtimeAudioDefs;

    [System.NonSerialized] public float runtimeVolume = 1f;

    //-- Constructors -----------------------------------------------
    public AudioCategoryDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        alwaysLoaded = LoadBool("AlwaysLoaded", false);
    }
}

public class AudioCategoryChartData : ChartDataObject<AudioCategoryDef, AudioCategoryChartData>
{
    //-- Constructors -----------------------------------------------
    public AudioCategoryChartData() {}

    /// <summary>
    /// Adds a category named "Default" under ID "-1" on top of the charted rows.
    /// AudioChartData.Init can resolve an AudioDef whose Category column is "-1" to this entry only
    /// if this Init has already run.
    /// </summary>
    public IEnumerator Init()
    {
        AddDef(new AudioCategoryDef {defName = "Default", defID = "-1"});
        yield break;
    }
}

[System.Serializable]
public class AudioDef : BaseDef
{
    /// <summary>
    /// Starts as an empty string, but LoadEntry always replaces it with the "Category" column
    /// value.
    /// </summary>
    public string categoryDefID = string.Empty;

    public string audioSourceFullBundleID;

    public float volume = 1.0f;

    /// <summary>
    /// Holds clip def IDs in the order they appear in the "Clips" column, split on '&amp;'.
    /// </summary>
    public List<string> clipDefIDs = new List<string>();

    //sound variance stuffs
    public AudioRandomMode randomMode;

    public bool looping;

    public float delay;

    /// <summary>
    /// The 0.1 initial value is used only before LoadEntry runs, because LoadEntry overwrites it
    /// with the "MinTimeBetweenPlay" column. The same holds for volume.
    /// </summary>
    public float minTimeBetweenPlay = 0.1f;

    public int maxInstanceCount;

    public AudioInstanceLimitMode instanceLimitMode;

    //--- RUNTIME VALUES -------
    [System.NonSerialized] public AudioCategoryDef runtimeCategoryDef;

    //runtime stuffs
    [System.NonSerialized] public List<int> runtimeAvailableRandomClips = new List<int>();

    /// <summary>
    /// Starts at -1, which is outside every valid list index, so no clip index is held before one
    /// is first stored.
    /// </summary>
    [System.NonSerialized] public int runtimeLastPlayedClipIndex = -1;

    [System.NonSerialized] public float runtimeLastPlayedTime;

    [System.NonSerialized] public int runtimeInstanceCount;
    /// <summary>
    /// NonSerialized, so this flag lives only in memory and is never written out with the record.
    /// </summary>
    [System.NonSerialized] public bool runtimeModifiedByTool = false;

    //-- Constructors -----------------------------------------------
    public AudioDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        // The "Audio/Sources/" prefix is added before BundleManager.RepairBundleIDString is
        // called, so the chart column holds only the part of the path after that folder.
        audioSourceFullBundleID = BundleManager.RepairBundleIDString("Audio/Sources/" + LoadString("AudioSourceBundleID"));
        volume = LoadFloat("Volume");
        looping = LoadBool("Looping", false);
        categoryDefID = LoadString("Category");
        maxInstanceCount = LoadInt("MaxInstanceCount");
        minTimeBetweenPlay = LoadFloat("MinTimeBetweenPlay");

        // The list is cleared first so that a second LoadEntry on the same object replaces its
        // clip IDs instead of appending to them.
        clipDefIDs.Clear();
        // For example, "12&15&20" gives three IDs: "12", "15" and "20". An empty column still
        // gives one entry, the empty string, because Split always returns at least one element.
        var strings = LoadString("Clips").Split('&');
        foreach (var match in strings)
            clipDefIDs.Add(match);

        // Both enum fields come from raw ints with no range check, the same as rewardType above.
        randomMode = (AudioRandomMode)LoadInt("RandomMode");
        instanceLimitMode = (AudioInstanceLimitMode)LoadInt("InstanceLimitMode");
    }
}

public class AudioChartData : ChartDataObject<AudioDef, AudioChartData>
{
    //-- Constructors -----------------------------------------------
    public AudioChartData() {}

    /// <summary>
    /// Links every loaded AudioDef to its category record by categoryDefID. It runs once and
    /// finishes in one step, without waiting a frame.
    /// </summary>
    public IEnumerator Init()
    {
        for (int i = 0; i < defList.Count; i++)
        {
            // Passing false to GetDefWithDefID suppresses its error output when the ID is not
            // found, so a missing category is not reported here.
            defList[i].runtimeCategoryDef = AudioCategoryChartData.GetDefWithDefID(defList[i].categoryDefID, false);
        }

        yield break;
    }
}

[System.Serializable]
public class AudioClipDef : BundledDef
{
    public float volume = 1.0f;

    public float fadeInTime;

    public float fadeOutTime;

    public float pitchShift;

    public float pitchRandom;

    public bool localize;

    private string _localizedFullBundleID;

    //-- Constructors -----------------------------------------------
    public AudioClipDef() {}

    /// <summary>
    /// For localized clips, returns fullBundleID with "/" and the current language abbreviation
    /// appended. For example, "Audio/Sounds/Click" with "en" gives "Audio/Sounds/Click/en". Clips
    /// that are not localized get fullBundleID unchanged.
    /// </summary>
    public string localizedFullBundleID
    {
        get
        {
            if (localize)
            {
                // The combined path is built on the first read only. Later reads return the stored
                // string, so they keep the abbreviation that was current at that first read.
                if (string.IsNullOrEmpty(_localizedFullBundleID))
                    _localizedFullBundleID = fullBundleID + "/" + LocalizationChartData.GetCurrentLanguageAbbreviation();

                return _localizedFullBundleID;
            }
            else
            {
                return fullBundleID;
            }
        }
    }

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        volume = LoadFloat("Volume");
        fadeInTime = LoadFloat("FadeInTime");
        fadeOutTime = LoadFloat("FadeOutTime");
        pitchShift = LoadFloat("PitchShift");
        pitchRandom = LoadFloat("PitchRandom");
        localize = LoadBool("Localize", false);
    }
}

public class AudioClipChartData : ChartDataObject<AudioClipDef, AudioClipChartData>
{
    //-- Constructors -----------------------------------------------
    public AudioClipChartData() {}

    /// <summary>
    /// Fixed bundle root for this chart. AudioMusicChartData uses "Audio/Music/" in the same way.
    /// </summary>
    public override string BundleRoot { get { return "Audio/Sounds/"; } }
}

[System.Serializable]
public class AudioMusicDef : BundledDef
{
    public float volume = 1.0f;

    public float fadeInTime;

    public float fadeOutTime;

    /// <summary>
    /// NonSerialized, so this flag exists only at runtime and is not stored with the music record.
    /// </summary>
    [System.NonSerialized]
    public bool runtimeModifiedByTool = false;

    //-- Constructors -----------------------------------------------
    public AudioMusicDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        volume = LoadFloat("Volume");
        fadeInTime = LoadFloat("FadeInTime");
        fadeOutTime = LoadFloat("FadeOutTime");
    }
}

public class AudioMusicChartData : ChartDataObject<AudioMusicDef, AudioMusicChartData>
{
    //-- Constructors -----------------------------------------------
    public AudioMusicChartData() {}

    public override string BundleRoot { get { return "Audio/Music/"; } }
}

[System.Serializable]
public class AvatarAccessoryDef : PurchasableDef
{
    public AvatarAccessoryType accType;

    public List<string> sortTags = new List<string>();

    public ActorMeshAccessoryAttachPoint attachPoint;
    public ActorMeshAccessoryAttachPoint attachPoint2;
    public ActorMeshAccessoryAttachPoint attachPoint3;

    public string bundleTag;

    /// <summary>
    /// The "-1" initial value is replaced by the "BelongsToAvatar" column in LoadEntry.
    /// </summary>
    public string belongsToAvatar = "-1";
    public string belongsToSet;

    /// <summary>
    /// SharedUtils.Zero and 1.0 are used only until LoadEntry reads TablePosition, TableRotation
    /// and TableScale.
    /// </summary>
    public Vector3 tablePosition = SharedUtils.Zero;

    public Vector3 tableRotation = SharedUtils.Zero;

    public float tableScale = 1.0f;

    /// <summary>
    /// colorDefIDs is a list of colour-ID groups read from the chart. colors is rebuilt from it by
    /// AvatarAccessoryChartData.Init, one Color list per ID group and in the same group order.
    /// </summary>
    public List<List<string>> colorDefIDs = new List<List<string>>();
    public List<List<Color>> colors = new List<List<Color>>();

    public bool hasAttachment;
    public bool hasSetAttachment;

    //-- Constructors -----------------------------------------------
    public AvatarAccessoryDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        accType = (AvatarAccessoryType)LoadInt("AccessoryType");
        bundleTag = LoadString("BundleTag");

        attachPoint = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint");
        attachPoint2 = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint2");
        attachPoint3 = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint3");

        // Sort tags are '&'-separated, so "hat&summer" gives ["hat", "summer"]. An empty column
        // gives a single empty tag.
        var sortString = LoadString("SortTag");
        var tags = sortString.Split('&');

        // Cleared before refilling so that reloading replaces the tags instead of adding to them.
        sortTags.Clear();

        foreach (var tag in tags)
            sortTags.Add(tag);

        tableScale = LoadFloat("TableScale");
        tablePosition = LoadVector3("TablePosition");
        tableRotation = LoadVector3("TableRotation");

        // Only the colour IDs are loaded here. The matching Color values stay empty until
        // AvatarAccessoryChartData.Init resolves them.
        colorDefIDs = LoadColorRefList("ColorList");
        hasAttachment = LoadBool("HasAttachment", false);
        hasSetAttachment = LoadBool("HasSetAttachment", false);
        belongsToSet = LoadString("BelongsToSet");
        belongsToAvatar = LoadString("BelongsToAvatar");
    }

    /// <summary>
    /// Returns the set this accessory belongs to, or null when belongsToSet is "-1".
    /// </summary>
    public AvatarAccessorySetDef BelongsToSetDef
    {
        get
        {
            // Only the exact string "-1" counts as having no set. Any other value, including an
            // empty string, goes to the lookup below, which shows errors when the ID is not found.
            if (this.belongsToSet  == "-1")
            {
                return null;   
            }
            else
            {
                return AvatarAccessorySetChartData.GetDefWithDefID(this.belongsToSet, true);
            }
        }
    }    
}

public class AvatarAccessoryChartData : ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>
{
    /// <summary>
    /// Filled by Init with the Pet-type accessories that are removed from defList there.
    /// </summary>
    public List<AvatarAccessoryDef> petDefList;
    
    //-- Constructors -----------------------------------------------
    public AvatarAccessoryChartData() {}

    /// <summary>
    /// Builds a new list of every accessory in instance.defList whose attachPoint equals the
    /// argument. After Init has run, defList holds only Avatar-type entries, so pets are never
    /// returned.
    /// </summary>
    public static List<AvatarAccessoryDef> GetListOfDefsForAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint)
    {
        List<AvatarAccessoryDef> outList = new List<AvatarAccessoryDef>();

        for (int i = 0; i < instance.defList.Count; i++)
        {
            AvatarAccessoryDef accDef = instance.defList[i];

            // Only the first attach point is compared; attachPoint2 and attachPoint3 are ignored
            // here.
            if (accDef.attachPoint == inAttachPoint)
            {
                outList.Add(accDef);
            }
        }

        return outList;
    }

    /// <summary>
    /// Picks one accessory at random from those with the given attach point, or returns null when
    /// there are none.
    /// </summary>
    public static AvatarAccessoryDef GetRandomDefWithAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint)
    {
        List<AvatarAccessoryDef> defList = GetListOfDefsForAttachPoint(inAttachPoint);
        
        if (defList.Count > 0)
        {
            // Unity's integer Random.Range excludes its upper bound, so with 3 matches the index
            // is 0, 1 or 2.
            return defList[Random.Range(0, defList.Count)];
        }

        return null;
    }

    public override string BundleRoot { get { return "AvatarAccessories/"; } }

    /// <summary>
    /// Coroutine that resolves colour IDs into Color values and then splits defList by accessory
    /// type. It yields one frame at a time until ColorChartData has an instance, so it may take
    /// several frames to finish.
    /// </summary>
    public IEnumerator Init()
    {
        // Waiting here avoids reading ColorChartData before it has an instance, since the lookups
        // below go through that chart.
        while (ColorChartData.instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        for (int iAccDef = 0; iAccDef < defList.Count; iAccDef++) 
        {
            AvatarAccessoryDef cAccDef = defList[iAccDef];
            // Cleared first so that running Init again rebuilds the colours instead of appending a
            // second copy.
            cAccDef.colors.Clear();

            for (int iDefIDList = 0; iDefIDList < cAccDef.colorDefIDs.Count; iDefIDList++)
            {
                List<string> cDefIDList = cAccDef.colorDefIDs[iDefIDList];
                List<Color> nColorList = new List<Color>();

                for (int iColorDef = 0; iColorDef < cDefIDList.Count; iColorDef++)
                {
                    // Each ID is resolved to its ColorDef's primaryColor, with errors shown for
                    // IDs that cannot be found.
                    ColorDef cColorDef = ColorChartData.GetDefWithDefID(cDefIDList[iColorDef], true);

                    // Missing colours are logged and skipped, so an inner Color list can be
                    // shorter than its ID group. After a skip, the colour and ID positions in that
                    // group no longer line up.
                    if (cColorDef == null)
                        Dbg.LogError("cColorDef is null for: " + cAccDef.defName);
                    else
                        nColorList.Add(cColorDef.primaryColor);
                }

                cAccDef.colors.Add(nColorList);
            }
        }

        // Colours are resolved above for every accessory before this split, so pets also get their
        // colour lists.
        var tempAvatarDefList = new List<AvatarAccessoryDef>(defList.Count);
        var tempPetDefList = new List<AvatarAccessoryDef>(defList.Count);

        for (int i = 0; i < defList.Count; ++i)
        {
            // Only the Avatar and Pet types are kept. Accessories of any other type are in neither
            // list and drop out of the chart once defList is replaced.
            switch (defList[i].accType)
            {
                case AvatarAccessoryType.Avatar:
                    tempAvatarDefList.Add(defList[i]);
                    break;
                case AvatarAccessoryType.Pet:
                    tempPetDefList.Add(defList[i]);
                    break;
            }
        }

        // From here on, defList holds only the avatar accessories, in their original order.
        defList = tempAvatarDefList;
        ReinitDefIDDict(true);
        ReinitDefNameDict(true);

        // Pets are kept in a separate list, which GetPetDefWithDefID searches before defIDDict,
        // since defIDDict was rebuilt from avatar entries only just above.
        petDefList = tempPetDefList;
    }

    /// <summary>
    /// Finds a pet accessory by ID, falling back to defIDDict. It returns null for a null or empty
    /// ID, for "-1", and for an ID found in neither place.
    /// </summary>
    public static AvatarAccessoryDef GetPetDefWithDefID(string inDefID, bool inShowErrors = true)
    {
        if (string.IsNullOrEmpty(inDefID) || inDefID == "-1")
            return null;

        if (instance == null)
            Dbg.LogError("instance is NULL: " + inDefID);

        instance.ReinitDefIDDict(false);
        if (instance.petDefList != null)
        {
            // This is a linear search over the pet list, and it runs first, so a pet wins over a
            // defIDDict entry with the same ID.
            for (int i = 0; i < instance.petDefList.Count; i++)
            {
                if (instance.petDefList[i].defID == inDefID)
                    return instance.petDefList[i];
            }
        }
        if (instance.defIDDict.ContainsKey(inDefID))
        {
            return instance.defIDDict[inDefID];
        }
        else
        {
            // Only a miss in both places is reported, and only when inShowErrors is true.
            if (inShowErrors)
                Dbg.LogError("Unable to find DefID: " + inDefID + " on " + instance.chartFileName);
            return null;
        }
    }
}

[System.Serializable]
public class AvatarAccessorySetDef : PurchasableDef
{
    public SpecialPropertyType specialPropertyType;

    public float specialPropertyFloat;

    public string specialPropertyString;

    public bool specialPropertyBool;

    public string specialPropertyRef;
    /// <summary>
    /// specialPropertyRef and specialPropertyRefs are both read from the same "SpecialPropertyRef"
    /// column, one as a single string and one as a string list.
    /// </summary>
    public List<string> specialPropertyRefs;

    /// <summary>
    /// LoadEntry does not read this list. It stays null until AvatarAccessorySetChartData.Init adds
    /// a member ID to it, so sets with no members keep it null.
    /// </summary>
    public List<string> accessoryIDs;

    public string musicTrackID;

    public string iconDefID;
    public string iconBGDefID;

    public bool hasAttachment;

    //-- Constructors -----------------------------------------------
    public AvatarAccessorySetDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        specialPropertyType = (SpecialPropertyType)LoadInt("SpecialProperty");
        specialPropertyFloat = LoadFloat("SpecialPropertyFloat");
        specialPropertyBool = LoadBool("SpecialPropertyBool", false);
        specialPropertyString = LoadString("SpecialPropertyString");
        specialPropertyRef = LoadString("SpecialPropertyRef");
        specialPropertyRefs = LoadStringList("SpecialPropertyRef", true);

        musicTrackID = LoadString("MusicTrack");

        iconDefID = LoadString("IconRef");
        iconBGDefID = LoadString("IconBGRef");
        hasAttachment = LoadBool("HasAttachment", false);
    }
}

public class AvatarAccessorySetChartData : ChartDataObject<AvatarAccessorySetDef, AvatarAccessorySetChartData>
{
    //-- Constructors -----------------------------------------------
    public AvatarAccessorySetChartData() {}

    /// <summary>
    /// Fills each set's accessoryIDs from the accessories that point at it through belongsToSet. It
    /// reads AvatarAccessoryChartData's defList as it is at call time, so if it runs after that
    /// chart's Init, only Avatar-type accessories are added.
    /// </summary>
    public IEnumerator Init()
    {
        for (int i = 0; i < AvatarAccessoryChartData.instance.defList.Count; i++)
        {
            AvatarAccessoryDef cAccDef = AvatarAccessoryChartData.instance.defList[i];
            // Accessories marked "-1" belong to no set and are skipped without a lookup.
            if (cAccDef.belongsToSet == "-1")
                continue;

            AvatarAccessorySetDef cSetDef = GetDefWithDefID(cAccDef.belongsToSet, true);
            // A belongsToSet ID with no matching set is logged by the lookup above and then
            // skipped.
            if (cSetDef == null)
                continue;
            if (cSetDef.accessoryIDs == null)
                cSetDef.accessoryIDs = new List<string>();

            // The list is never cleared, so running Init twice adds each accessory ID a second
            // time.
            cSetDef.accessoryIDs.Add(cAccDef.defID);

        }

        yield break;
    }
}

[System.Serializable]
public class AvatarAccessorySortDef : BaseDef
{
    public string imageRef;
    public ActorMeshAccessoryAttachPoint attachPoint;
    
    //-- Constructors -----------------------------------------------
    public AvatarAccessorySortDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        imageRef = LoadString("ImageRef");
        attachPoint = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint");
    }
}

public class AvatarAccessorySortChartData : ChartDataObject<AvatarAccessorySortDef, AvatarAccessorySortChartData>
{
    //-- Constructors -----------------------------------------------
    public AvatarAccessorySortChartData() {}

    /// <summary>
    /// Returns the first sort record in chart order whose attachPoint matches, or null when none
    /// does.
    /// </summary>
    public static AvatarAccessorySortDef GetDefWithAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint)
    {
        for (int i = 0; i < instance.defList.Count; i++)
        {
            if (instance.defList[i].attachPoint == inAttachPoint)
            {
                return instance.defList[i];
            }
        }

        return null;
    }
}

[System.Serializable]
public class AvatarActionDef : BaseDef
{
    public string animationName;
    public string serverName;
    public bool rotateTowardCamera;
    public float rotateDegrees;    

    //-- Constructors -----------------------------------------------
    public AvatarActionDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        animationName = LoadString("AnimationName");
        serverName = LoadString("ServerName");
        rotateTowardCamera = LoadBool("RotateTowardCamera", false);
        rotateDegrees = LoadFloat("RotateDegrees");
    }
}

[BundleRootPath("")]
public class AvatarActionChartData : ChartDataObject<AvatarActionDef, AvatarActionChartData>
{
    //-- Constructors -----------------------------------------------
    public AvatarActionChartData() {}
}

[System.Serializable]
public class AvatarActorDef : BundledDef
{
    //-- Constructors -----------------------------------------------
    public AvatarActorDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
    }
}

public class AvatarActorChartData : ChartDataObject<AvatarActorDef, AvatarActorChartData>
{
    //-- Constructors -----------------------------------------------
    public AvatarActorChartData() {}

    public override string BundleRoot { get { return "ActorPrefabs/"; } }
}

[System.Serializable]
public class AvatarDef : PurchasableDef
{
    public string iconDefID;

    public float scale = 1.0f;

    public string defaultEyeDefID;

    public string defaultPatternDefID;

    public bool defaultEyelashes;

    public string colorBody1DefID;
    public string colorBody2DefID;
    public string colorPatternDefID;
    public string colorEyeDefID;

    public string UISelectionSound;

    public bool isUnlocked;

    public string redemptionNameDefId;

    //-- Constructors -----------------------------------------------
    public AvatarDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        isUnlocked = LoadBool("IsUnlocked", false);
        scale = LoadFloat("Scale");
        iconDefID = LoadString("IconRef");
        defaultEyeDefID = LoadString("DefaultEyeRef");
        defaultPatternDefID = LoadString("DefaultPatternRef");
        defaultEyelashes = LoadBool("DefaultEyeLashes", false);
        UISelectionSound = LoadString("UISelectionSound");
        // Uses only the first group of the "DefaultColor" column, in the order body 1, body 2,
        // pattern, eye.
        List<List<string>> colors = LoadColorRefList("DefaultColor");
        if (colors != null && colors.Count > 0)
        {
            // The group must hold exactly four IDs. For example, ["3", "7", "9", "12"] sets all
            // four fields, while a group of three or five leaves all four fields unset.
            if (colors[0] != null && colors[0].Count == 4)
            {
                colorBody1DefID = colors[0][0];
                colorBody2DefID = colors[0][1];
                colorPatternDefID = colors[0][2];
                colorEyeDefID = colors[0][3];
            }
        }

        redemptionNameDefId = LoadString("LocalizedRedemptionName");
    }

    /// <summary>
    /// Both permissions are the inverse of the inherited cantTrade and cantRecycle flags, so a
    /// record marked cantTrade reports canTrade as false.
    /// </summary>
    public override bool canTrade { get { return !cantTrade; } }
    public override bool canRecycle { get { return !cantRecycle; } }
}

public class AvatarChartData : ChartDataObject<AvatarDef, AvatarChartData>
{
    /// <summary>
    /// Lazily filled caches behind the list properties below. NonSerialized keeps them out of saved
    /// data, so they are rebuilt after a fresh load.
    /// </summary>
    [NonSerialized] private List<AvatarDef> _avatarAccountCreationList;
    [NonSerialized] private List<AvatarDef> _avatarAccountShopList;
    [NonSerialized] private List<AvatarDef> _petShopList;

    [NonSerialized] private List<string> _avatarWorldDynamicallyLoadedAnimationPaths;
    [NonSerialized] private List<BundleIDDef> _avatarWorldDynamicallyLoadedAnimations;

    //-- Constructors -----------------------------------------------
    public AvatarChartData() {}

    public override string BundleRoot { get { return "Avatars/"; } }

    /// <summary>
    /// On first read, builds the list ListChartData returns for list ID "18724" over the shared
    /// instance's defIDDict. If that call returns null, the field stays null and the next read
    /// tries again.
    /// </summary>
    public List<AvatarDef> AvatarAccountCreationList
    {
        get
        {
            if (_avatarAccountCreationList == null)
            {
                _avatarAccountCreationList = ListChartData.GetGenericListWithDefID<AvatarDef>(instance.defIDDict,
                    "18724");
            }
            return _avatarAccountCreationList;
        }
    }

    /// <summary>
    /// Same caching pattern as AvatarAccountCreationList, using list ID "18723".
    /// AvailableAvatarDefs reads this list on every call.
    /// </summary>
    public List<AvatarDef> AvatarAccountShopList
    {
        get
        {
            if (_avatarAccountShopList == null)
            {
                _avatarAccountShopList =
                    ListChartData.GetGenericListWithDefID<AvatarDef>(instance.defIDDict, "18723");
            }
            return _avatarAccountShopList;
        }
    }

    /// <summary>
    /// Same caching pattern, using list ID "28525". AvailablePetDefs reads this list on every call.
    /// </summary>
    public List<AvatarDef> PetShopList
    {
        get
        {
            if (_petShopList == null)
            {
                _petShopList =
                    ListChartData.GetGenericListWithDefID<AvatarDef>(instance.defIDDict, "28525");
            }
            return _petShopList;
        }
    }

    /// <summary>
    /// Built once from AvatarWorldDynamicallyLoadedAnimations by copying each entry's path in the
    /// same order. Reading it also fills that cache if it is still empty.
    /// </summary>
    public List<string> AvatarWorldDynamicallyLoadedAnimationPaths
    {
        get
        {
            if (_avatarWorldDynamicallyLoadedAnimationPaths == null)
            {
                _avatarWorldDynamicallyLoadedAnimationPaths = new List<string>();
                for (int i = 0; i < AvatarWorldDynamicallyLoadedAnimations.Count; i++)
                {
                    _avatarWorldDynamicallyLoadedAnimationPaths.Add(AvatarWorldDynamicallyLoadedAnimations[i].path);
                }
            }
            return _avatarWorldDynamicallyLoadedAnimationPaths;
        }
    }

    /// <summary>
    /// Unlike the lists above, this one is read from BundleIDChartData's defIDDict rather than this
    /// chart's, so it returns BundleIDDef entries.
    /// </summary>
    public List<BundleIDDef> AvatarWorldDynamicallyLoadedAnimations
    {
        get
        {
            if (_avatarWorldDynamicallyLoadedAnimations == null)
            {
                _avatarWorldDynamicallyLoadedAnimations =
                    ListChartData.GetGenericListWithDefID<BundleIDDef>(BundleIDChartData.instance.defIDDict,
                        "22043");
            }
            return _avatarWorldDynamicallyLoadedAnimations;
        }
    }

    /// <summary>
    /// Returns a new list on every read with the shop avatars that can be offered now. Avatars with
    /// no calendarRef are always included.
    /// </summary>
    public List<AvatarDef> AvailableAvatarDefs
    {
        get
        {
            var availableActorDefs = new List<AvatarDef>();
            
            for(int i = 0, cnt = AvatarAccountShopList.Count; i < cnt; i++)
            {
                var actorDef = AvatarAccountShopList[i];
                if(!string.IsNullOrEmpty(actorDef.calendarRef))
                {
                    var calendarDef = CalendarChartData.GetDefWithDefID(actorDef.calendarRef, true);
                    // An avatar is kept when its calendar is available or when its calendarRef
                    // cannot be found; the lookup logs an error in that second case.
                    if(calendarDef == null || calendarDef.isAvailable)
                        availableActorDefs.Add(actorDef);
                }
                else
                {
                    availableActorDefs.Add(actorDef);
                }
            }

            return availableActorDefs;
        }
    }

    /// <summary>
    /// Returns a random entry from a freshly built AvailableAvatarDefs, or null when no avatar is
    /// currently available.
    /// </summary>
    public AvatarDef GetRandomAvailableAvatarDef()
    {
        var availableDefs = AvailableAvatarDefs;
        if(availableDefs.Count <= 0)
            return null;
        // Because Random.Range excludes its upper bound, with two available avatars this index is
        // 0 or 1.
        var randomIndex = Random.Range(0, availableDefs.Count);
        return availableDefs[randomIndex];
    }

    /// <summary>
    /// Applies the same calendar check as AvailableAvatarDefs to PetShopList, and also returns a
    /// new list on every read.
    /// </summary>
    public List<AvatarDef> AvailablePetDefs
    {
        get
        {
            var availablePetDefs = new List<AvatarDef>();

            for (int i = 0, cnt = PetShopList.Count; i < cnt; i++)
            {
                var petDef = PetShopList[i];
                if (!string.IsNullOrEmpty(petDef.calendarRef))
                {
                    var calendarDef = CalendarChartData.GetDefWithDefID(petDef.calendarRef, true);
                    if (calendarDef == null || calendarDef.isAvailable)
                        availablePetDefs.Add(petDef);
                }
                else
                {
                    availablePetDefs.Add(petDef);
                }
            }

            return availablePetDefs;
        }
    }

    /// <summary>
    /// Returns a random available pet, or null when AvailablePetDefs is empty.
    /// </summary>
    public AvatarDef GetRandomAvailablePetDef()
    {
        var availableDefs = AvailablePetDefs;
        if(availableDefs.Count <= 0)
            return null;
        var randomIndex = Random.Range(0, availableDefs.Count);
        return availableDefs[randomIndex];
    }
}

[System.Serializable]
public class AvatarEmoteDef : BundledDef
{
    public bool isPersistent;
    public float duration;
    public List<string> persistentListsDefIDs;
    public float scale;

    //-- Constructors -----------------------------------------------
    public AvatarEmoteDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        isPersistent = LoadBool("IsPersistent", false);
        duration = LoadFloat("Duration");
        // Reads the "PersistentLists" column as a list of list def IDs. The false argument is the
        // same flag BundlePackDef passes for its lists.
        persistentListsDefIDs = LoadStringList("PersistentLists", false);
        scale = LoadFloat("Scale");
    }
}

[BundleRootPath("")]
public class AvatarEmoteChartData : ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>
{
    [NonSerialized] private List<AvatarEmoteDef> _avatarUserEmoteList;

    //-- Constructors -----------------------------------------------
    public AvatarEmoteChartData() {}

    /// <summary>
    /// Same caching pattern as the avatar lists, using list ID "18689" over this chart's defIDDict.
    /// </summary>
    public List<AvatarEmoteDef> AvatarUserEmoteList
    {
        get
        {
            if (_avatarUserEmoteList == null)
            {
                _avatarUserEmoteList =
                    ListChartData.GetGenericListWithDefID<AvatarEmoteDef>(instance.defIDDict, "18689");
            }
            return _avatarUserEmoteList;
        }
    }
}

[System.Serializable]
public class AvatarEyeDef : BundledDef
{
    public string iconBundleID;

    //-- Constructors -----------------------------------------------
    public AvatarEyeDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        iconBundleID = LoadString("IconBundleID");
    }
}

public class AvatarEyeChartData : ChartDataObject<AvatarEyeDef, AvatarEyeChartData>
{
    [NonSerialized] private List<AvatarEyeDef> _avatarUserEyeList;

    //-- Constructors -----------------------------------------------
    public AvatarEyeChartData() {}

    /// <summary>
    /// Same caching pattern, using list ID "20009". AvatarUserPatternList below uses list ID
    /// "20008".
    /// </summary>
    public List<AvatarEyeDef> AvatarUserEyeList
    {
        get
        {
            if (_avatarUserEyeList == null)
            {
                _avatarUserEyeList =
                    ListChartData.GetGenericListWithDefID<AvatarEyeDef>(instance.defIDDict, "20009");
            }

            return _avatarUserEyeList;
        }
    }
}

[System.Serializable]
public class AvatarPatternDef : BundledDef
{
    public string iconBundleID;

    //-- Constructors -----------------------------------------------
    public AvatarPatternDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();
        
        iconBundleID = LoadString("IconBundleID");
    }
}

public class AvatarPatternChartData : ChartDataObject<AvatarPatternDef, AvatarPatternChartData>
{
    [NonSerialized] private List<AvatarPatternDef> _avatarUserPatternList;

    //-- Constructors -----------------------------------------------
    public AvatarPatternChartData() {}

    public List<AvatarPatternDef> AvatarUserPatternList
    {
        get
        {
            if (_avatarUserPatternList == null)
            {
                _avatarUserPatternList =
                    ListChartData.GetGenericListWithDefID<AvatarPatternDef>(instance.defIDDict, "20008");
            }
            return _avatarUserPatternList;
        }
    }
}

[System.Serializable]
public class BuildVersionsDef : BaseDef
{
    public string ip;

    //-- Constructors -----------------------------------------------
    public BuildVersionsDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        // Every "AJM_" in the name is removed, so "AJM_Foo" becomes "Foo".
        base.LoadEntry();
        defName = defName.Replace("AJM_", string.Empty);
        // The ID is then set to that stripped name, so these records are looked up by name rather
        // than by the ID column that base.LoadEntry read.
        defID = defName;
    }
}

public class BuildVersionsChartData : ChartDataObject<BuildVersionsDef, BuildVersionsChartData>
{
    //-- Constructors -----------------------------------------------
    public BuildVersionsChartData() {}
}

[System.Serializable]
public class BundleIDDef : BaseDef
{
    /// <summary>
    /// Filled from the "Path" column. AvatarChartData copies these values into
    /// AvatarWorldDynamicallyLoadedAnimationPaths.
    /// </summary>
    public string path;

    //-- Constructors -----------------------------------------------
    public BundleIDDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();

        path = LoadString("Path");
    }
}

public class BundleIDChartData : ChartDataObject<BundleIDDef, BundleIDChartData>
{
    //-- Constructors -----------------------------------------------
    public BundleIDChartData() {}
}

[System.Serializable]
public class BundlePackDef : BaseDef
{
    public string localizedNameID;
    public int gems;
    public int sapphires;
    
    public List<string> avatarAccessories;
    public List<string> denAccessories;
    public List<string> avatars;
    public List<string> dens;
    public List<string> eBooks;

    //-- Constructors -----------------------------------------------
    public BundlePackDef() {}

    //-- LoadEntry ------------------------------------------------------
    public override void LoadEntry()
    {
        base.LoadEntry();

        localizedNameID = LoadString("LocalizedName");
        // Each content column is read as a list of def IDs for one chart: avatar accessories, den
        // accessories, avatars, dens and eBooks. The two currency amounts are read as plain ints.
        avatarAccessories = LoadStringList("AvatarAccessories", false);
        denAccessories = LoadStringList("DenAccessories", false);
        avatars = LoadStringList("Avatars", false);
        dens = LoadStringList("Dens", false);
        gems = LoadInt("Gems");
        sapphires = LoadInt("Sapphires");

        eBooks = LoadStringList("EBooks", false);
    }
}

public class BundlePackChartData : ChartDataObject<BundlePackDef, BundlePackChartData>
{
    //-- Constructors -----------------------------------------------
    public BundlePackChartData() {}
}
