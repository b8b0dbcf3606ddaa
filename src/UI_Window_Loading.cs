/*
 * Shows a loading screen whose model and theme vary between appearances. Enabling it sets
 * isLoading, closes the keyboard, applies the first calendar theme that is currently available,
 * and starts EnableRoutine. That routine clears assets, saves local data, picks a random fact from
 * the second appearance onward and scales in the model at _loadIdx. While the screen is up,
 * MUpdate reports each minute boundary; disabling it ends the timed analytics event, clears
 * isLoading and advances to the next model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_Loading : FENSANOR.NGUI.UIWindow
{
    public UILabel labelAvatar;
    public UIWidget widgetFade;

	/// <summary>
	/// Seconds on screen and the last whole-minute count; both are reset by EnableRoutine.
	/// </summary>
	private int _minutes = 0;
	private float _timer = 0;

    /// <summary>
    /// Theme entries tried in order; the first whose calendar date is available is applied.
    /// </summary>
    public CustomDateInfo[] customDateInfo;
    

    [System.Serializable]
    public class CustomDateInfo
    {
        [RootSelectorAttribute("CalendarRef", "CalendarChartData", false, true)]
        public string calendarDefID;
        public GameObject[] groupsIfAvailable;
        public GameObject[] groupsIfNotAvailable;        
        public Color scrimColor;
        public Color textureGlowColor;
    }

    public GameObject[] modelRefs;
    public List<ModelInfo> modelInfo = new List<ModelInfo>();

    /// <summary>
    /// The model currently shown, or null after HideAllModels.
    /// </summary>
    public GameObject activeModel { get; private set; }
    /// <summary>
    /// Index into modelInfo for this appearance, advanced on each disable.
    /// </summary>
    int _loadIdx = 0;

    public GameObject groupFact;

    [System.Serializable]
    public class ModelInfo
    {
        public GameObject model;
        public TweenScale tweenScale;
        public float scaleMax;
    }

	[Header("Themes")]
	public UISprite spriteScrim;
    public UITexture textureGlow;

    public static UI_Window_Loading instance { get; private set; }

    public bool isLoading { get; private set; }

    public static void DownloadAndOpen()
    {
        Dbg.Log("UI_Window_Loading Open");

        System.Action<FENSANOR.NGUI.UIWindow> successFunc = delegate(FENSANOR.NGUI.UIWindow window)
        {
            Dbg.Log("UI_Window_Loading Downloaded");
        };

        WindowManager.OpenWindow("UI_Window_Loading", successFunc);
    }

    string _factText = "";
    /// <summary>
    /// Counts appearances as they are disabled; facts are only picked once it reaches 1.
    /// </summary>
    public static int loadingAppearances = 0;

    public override void MStart()
    {
        base.MStart();
        

        // Models start at zero scale so they appear only through the scale tween.
        for(int i=0; i < modelInfo.Count; ++i)
        {
            modelInfo[i].model.transform.localScale = Vector3.zero;
        }

    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        instance = this;

        Loading(true);

        if (KeyboardManager.instance != null)
        {
            KeyboardManager.instance.Close();
        }

        // Every group of every theme is hidden first, so nothing from another theme stays visible.
        for (int j = 0; j < customDateInfo.Length; ++j)
        {
            CustomDateInfo customInfo = customDateInfo[j];

            for (int i = 0; i < customInfo.groupsIfAvailable.Length; ++i)
            {
                if (customInfo.groupsIfAvailable[i] != null)
                    customInfo.groupsIfAvailable[i].SetActiveUI(false);
            }

            for (int i = 0; i < customInfo.groupsIfNotAvailable.Length; ++i)
            {
                if (customInfo.groupsIfNotAvailable[i] != null)
                    customInfo.groupsIfNotAvailable[i].SetActiveUI(false);
            }
        }

        int customIndex = -1;

        for (int j = 0; j < customDateInfo.Length; ++j)
        {
            CustomDateInfo customInfo = customDateInfo[j];

            bool available = SharedUtils.CalendarDateIsAvailable(customInfo.calendarDefID);

            if (available)
            {
                customIndex = j;
                break;
            }
        }

        // When no theme is available, all groups stay hidden and the scrim and glow colours are
        // left as they were. The chosen theme was picked for being available, so its available
        // groups are switched on and the others off.
        if (customIndex >= 0)
        {
            CustomDateInfo customInfo = customDateInfo[customIndex];

            bool available = SharedUtils.CalendarDateIsAvailable(customInfo.calendarDefID);
        
            spriteScrim.color = customInfo.scrimColor;
            textureGlow.color = customInfo.textureGlowColor;

            for (int i = 0; i < customInfo.groupsIfAvailable.Length; ++i)
            {
                if (customInfo.groupsIfAvailable[i] != null)
                    customInfo.groupsIfAvailable[i].SetActiveUI(available);
            }

            for (int i = 0; i < customInfo.groupsIfNotAvailable.Length; ++i)
            {
                if (customInfo.groupsIfNotAvailable[i] != null)
                    customInfo.groupsIfNotAvailable[i].SetActiveUI(!available);
            }
        }
        
        StartCoroutine(EnableRoutine());
    }

    public override void MUpdate()
    {
        base.MUpdate();
				
		_timer += Time.deltaTime;

		// _timer grows by the frame time, so the check fires when floor(_timer / 60) changes, e.g.
		// at 60 s and 120 s. A report is sent only when a downloader window exists, but _minutes
		// is updated either way.
		if(_timer > 0)
		{	
			int newMinutes = Mathf.FloorToInt(_timer / 60);		
			if(_minutes != newMinutes)
			{			
				if(UI_Window_Downloader.instance != null)
				{
                    string str = UI_Window_Downloader.instance.GetCurrentDownloadItemPathAndState();
					Dbg.Report("Loading screen up for " + _minutes.ToString() + " minutes. --->" + str);
                }
				
				_minutes = newMinutes;
			}
		
		}
		
		
		
	}

    /// <summary>
    /// Resets timers, hides the fact and models and clears assets, then saves and picks content on
    /// later frames; the fact appears 0.2 s after the 0.15 s scale tween starts.
    /// </summary>
    IEnumerator EnableRoutine()
    {
        _minutes = 0;
        _timer = 0;

        HideFact();
        HideAllModels();        

        SharedUtils.ClearAssets(true);

        yield return new WaitForEndOfFrame();

        LocalSaveManager.Save(true);

        yield return new WaitForEndOfFrame();

        //Pick a random fact!
        if (loadingAppearances >= 1)
            SetFact();
        ShowActiveModel();

        yield return new WaitForEndOfFrame();

        // Scales the chosen model from zero up to its scaleMax.
        TweenScale(modelInfo[_loadIdx], 0, modelInfo[_loadIdx].scaleMax);

        yield return new WaitForSeconds(0.2f);

        ShowFact();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

    public void External_HideAllModels()
    {
        HideAllModels();
    }

    void HideAllModels()
    {
        for(int i=0; i < modelInfo.Count; ++i)
        {
            modelInfo[i].model.SetActiveUI(false);
        }

        activeModel = null;

        Dbg.Log("UI_Window_Loading HideAllModels");
    }

    void ShowActiveModel()
    {
        modelInfo[_loadIdx].model.SetActiveUI(true);
        activeModel = modelInfo[_loadIdx].model;
        Dbg.Log("UI_Window_Loading ShowActiveModel: " + modelInfo[_loadIdx].model.name);


    }

    /// <summary>
    /// Resets and replays the tween, scaling uniformly from inScaleFrom to inScaleTo over 0.15 s.
    /// </summary>
    void TweenScale(ModelInfo inModelInfo, float inScaleFrom, float inScaleTo)
    {
        inModelInfo.tweenScale.from = Vector3.one * inScaleFrom;
        inModelInfo.tweenScale.to = Vector3.one * inScaleTo;
        inModelInfo.tweenScale.duration = 0.15f;
        inModelInfo.tweenScale.ResetToBeginning();
        inModelInfo.tweenScale.PlayForward();
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17483", true);

            AnalyticsManager.instance.AJEventTimedEnd(def);
        }

        Loading(false);

        // The next appearance uses the next model, wrapping back to 0 after the last entry in
        // modelInfo.
        _loadIdx++;

        if(_loadIdx > modelInfo.Count - 1)
        {
            _loadIdx = 0;
        }

        loadingAppearances++;
    }
    

    /// <summary>
    /// Shrinks the model from its current scale to zero, waits the 0.15 s tween length, hides
    /// models and clears assets, then closes one frame later.
    /// </summary>
    public IEnumerator DoCloseAnim()
    {
        HideFact();

        float curScale = modelInfo[_loadIdx].model.transform.localScale.x;

        TweenScale(modelInfo[_loadIdx], curScale, 0);

        yield return new WaitForSeconds(0.15f);

        HideAllModels();

        SharedUtils.ClearAssets(true);

        yield return new WaitForEndOfFrame();

        Close();
    }

    void Loading(bool inLoading)
    {
        isLoading = inLoading;
    }

    /// <summary>
    /// Shows the fact group only when SetFact produced text, so the first appearance and failed
    /// lookups leave it hidden.
    /// </summary>
    void ShowFact()
    {
        if (_factText.Length > 0)
        {
            groupFact.SetActiveUI(true);
            labelAvatar.text = _factText;
        }
    }

    void HideFact()
    {                                
        _factText = "";
        labelAvatar.text = _factText;

        groupFact.SetActiveUI(false);
    }

    /// <summary>
    /// Picks a random entry from the loading def's localization list. An `is` check is false for
    /// null, so a missing def or localization leaves the text empty.
    /// </summary>
    void SetFact()
    {
        _factText = "";
        labelAvatar.text = _factText;

        LoadingDef def = ChartDataObject<LoadingDef, LoadingChartData>.GetDefWithDefID("20594", true);
        
        if (def is LoadingDef)
        {
            int factIndex = SharedUtils.Randomize(0, def.localizationRef.Count - 1);

            LocalizationDef loc = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(def.localizationRef[factIndex], true);

            if (loc is LocalizationDef)
            {
                string tempStr = LocalizationChartData.GetString(loc.defID);
                _factText = tempStr;

            }
        }
    }
}
