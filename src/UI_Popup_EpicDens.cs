/*
 * Lists player names for epic dens in a scrolling grid. On open, it walks every epic den chart
 * entry whose calendar entry exists and is available. For each one it picks the name list for the
 * current language and merges the names into a set, so each name appears once. SetPlayerNames then
 * creates one selection button per name under the grid and resets the layout and scroll position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Popup_EpicDens : UIWindow
{
    [RootSelector("Epic Den List", "ListChartData", false, true)]
    public string tempEpicDenList;

    private const float SecondsBetweenRequests = 3600;
    private static float _lastRequestTime = float.MinValue;
    
    public UI_Btn_EpicDenSelection 			btnEpicDenSelection;
    public UIGrid 							grid;
    public UIScrollView 					scrollView;
    public GameObject 						waitGroup;
    
    /// <summary>
    /// Static, so the last list of names is kept across instances of the window.
    /// </summary>
    private static string[] 				_cachedPlayerNames;
    
    protected override void OnOpen()
    {
        SetTempDebugPlayerNames();
    }
    
    private void SetPlayerNames(string[] playerNames)
    {
        _cachedPlayerNames = playerNames;
        for (int i = 0; i < playerNames.Length; ++i)
        {
            var instantiatedBtn = (UI_Btn_EpicDenSelection)SharedUtils.Instance(btnEpicDenSelection);
            instantiatedBtn.transform.parent = grid.transform;
            instantiatedBtn.transform.localPosition = SharedUtils.Zero;
            instantiatedBtn.transform.localRotation = SharedUtils.Identity;
            instantiatedBtn.transform.localScale = SharedUtils.One;
            instantiatedBtn.Setup(playerNames[i]);
        }
        // Reposition lays out the new buttons first, and ResetPosition then scrolls back to the
        // start using that layout.
        grid.Reposition();
        scrollView.ResetPosition();
    }
    
    public void BtnClicked_Close()
    {
        Close(true, false);
    }

    private void SetTempDebugPlayerNames()
    {
        // The HashSet drops names repeated across dens; its enumeration order is not defined, so
        // the button order need not follow chart order.
        HashSet<string>                 tempContainer = new HashSet<string>();
        for (int chartEntryCounter = 0; chartEntryCounter < EpicDenChartData.instance.defList.Count; ++chartEntryCounter)
        {
            var epicDenEntry = EpicDenChartData.instance.defList[chartEntryCounter];
            var calendarEntry = CalendarChartData.GetDefWithDefID(epicDenEntry.calendarRef);
            if (calendarEntry != null && calendarEntry.isAvailable)
            {
                List<string>            namesForCurrentLanguage = null;
                switch (SingletonManagerBase<GlobalSettingsManager>.instance.language)
                {
                case SystemLanguage.English:
                // Any language without its own case, English included, uses the English names.
                default:
                    namesForCurrentLanguage = epicDenEntry.playerNamesEN;
                    break;
                case SystemLanguage.French:
                    namesForCurrentLanguage = epicDenEntry.playerNamesFR;
                    break;
                case SystemLanguage.German:
                    namesForCurrentLanguage = epicDenEntry.playerNamesDE;
                    break;
                case SystemLanguage.Spanish:
                    namesForCurrentLanguage = epicDenEntry.playerNamesES;
                    break;
                case SystemLanguage.Portuguese:
                    namesForCurrentLanguage = epicDenEntry.playerNamesPT;
                    break;
                }
                
                // The chosen list is read without a null check, so every available entry needs a
                // list for every language case.
                for (int i = 0; i < namesForCurrentLanguage.Count; ++i)
                {
                    tempContainer.Add(namesForCurrentLanguage[i]);
                }
            }
        }
        // Example: dens listing {A, B} and {B, C} produce a three-name array with B once.
        string[] playerNameArray = new string[tempContainer.Count];
        tempContainer.CopyTo(playerNameArray);
        SetPlayerNames(playerNameArray);
    }
}
