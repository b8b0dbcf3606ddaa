/*
 * Joins game rooms over NetworkManager and decodes the join reply. _joinRoomName doubles as the
 * pending-join guard: the private RequestJoinRoom only sends while it is empty, unless the call is
 * a node switch. HandleJoinRoom clears it together with _denJoinPending on every outcome except a
 * server redirect. On a redirect the handler keeps both fields and switches server, and
 * OnSwitchServer replays the join as a den or room request. A successful reply fills a RoomInfo,
 * sets the user's avatar and shard, adjusts the displayed room title by level type and dispatches
 * "Network.rj"; failures become a "Network.rj.error" message or a follow-up action.
 */
using System.Text;

public class RoomXtHandler : XtHandlerBase
{
    public const int RT_PARAM_GET_SHARD_FROM_DEN = -1;
    public const int RT_PARAM_NEW_REGISTRANT_EXPERIENCE_REDIRECT = -1;

    /// <summary>
    /// Set by a "Network.dj" message; tells OnSwitchServer to replay a redirected join as a den
    /// join.
    /// </summary>
    static bool _denJoinPending = false;

    /// <summary>
    /// Name of the room or den being joined. While it is non-empty, later join requests are dropped
    /// until a reply clears it.
    /// </summary>
    static string _joinRoomName = string.Empty;

    public override bool QueueIncomingMessages
    {
        get { return false; }
    }

    void Awake()
    {
        // Den joins are recorded from this message rather than through RequestJoinRoom, so a
        // redirect can be replayed as a den join.
        MessageDispatcher.AddListener("Network.dj", OnDenJoinRequested);

        MessageDispatcher.AddListener("LevelLoaded", OnLevelLoaded);
    }

    private void OnDenJoinRequested(IMessage inMsg)
    {
        Dbg.Log("OnDenJoinRequested");
        var msg = inMsg as DictionaryMessage;

        // The den name also fills _joinRoomName, which blocks room joins until the join reply
        // clears it.
        string denName = (string)msg["denName"];

        _joinRoomName = denName;

        _denJoinPending = true;
    }

    #region requests

    public static void RequestRoomCount(string[] userNames)
    {
        // The user names are sent as the body itself; unlike the other requests here, the last
        // MakeRequest flag is false.
        NetworkManager.MakeRequest("rc", userNames, true, false, false);
    }

    public static void RequestMoreShards()
    {
        NetworkManager.MakeRequest("rm", null, true, false, true);
    }

    public static void RequestRoomFFM()
    {
        NetworkManager.MakeRequest("rf", null, true, false, true);
    }

    private static void RequestJoinRoom(string roomName, bool isNodeSwitch = false, bool isFromBuddyCard = false)
    {
        // A second join while one is in flight is dropped silently, and no "Network.rj.requested"
        // is sent for it.
        if (string.IsNullOrEmpty(_joinRoomName) || isNodeSwitch)
        {
            _joinRoomName = roomName;
            NetworkManager.MakeRequest("rj", new string[] { roomName, isFromBuddyCard ? "1" : "0" }, true, false, true);
            MessageDispatcher.SendMessage("Network.rj.requested", roomName);
        }
    }

    public static void RequestJoinBuddyRoom(string inBuddyRoomName)
    {
        // Buddy-card joins send "1" as the second body field.
        RequestJoinRoom(inBuddyRoomName, false, true);
    }

    public static void RequestJoinRoom(LevelDef inLevelDef, bool isFromBuddyCard = false)
    {
        // The room name is the level's defName with '/' turned into '.', plus a per-user suffix
        // for tutorials or the shard after '#'. defName "a/b" on shard 3 gives "a.b#3", the form
        // HandleJoinRoom splits on '#' to recover the shard.
        string fullJoinRoomName = inLevelDef.defName.Replace('/', '.');

        if (inLevelDef.levelType == ELevelType.TUTORIAL)
        {
            fullJoinRoomName += "|ffm" + UserInfo.Me.UserName;
        }
        else
        {
            fullJoinRoomName += "#" + UserInfo.Me.Shard;
        }

        RequestJoinRoom(fullJoinRoomName, false, isFromBuddyCard);
    }

    public static void RequestJoinPreviousRoom()
    {
        NetworkManager.MakeRequest("rjp", new string[0], true, false, true);
    }

    #endregion

    #region handlers

    public override void HandleMessage(string[] inData)
    {
        switch (inData[0])
        {
            // join
            case "rj":
                HandleJoinRoom(inData);
                break;

            case "rf":
                HandleRoomFirstFiveMinutes(inData);
                break;
        }
    }

    private void HandleRoomFirstFiveMinutes(string[] inData)
    {
        // Only a "1" at index 2 triggers a join of the fixed level def; any other value does
        // nothing.
        bool roomAvailable = inData[2] == "1";
        if (roomAvailable)
        {
            var levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("18713", true);
            RequestJoinRoom(levelDef);
        }
    }

    protected virtual void HandleJoinRoom(string[] inData)
    {
        if (SingletonManagerBase<NetworkManager>.instance.debugVerbose)
        {
            Dbg.Log("HandleJoinRoom: " + inData[3]);
        }

        int n = 2;

        // Index 2 is the success flag. The success layout runs from the chart version at index 3
        // to the skipped segment at 19, with an optional shard at 20.
        if (inData[n++] == "1")
        {
            int chartVersionCheck = int.Parse(inData[n++]);

            RoomInfo roomInfo = new RoomInfo();

            roomInfo.name = inData[n++];
            string levelDefID = inData[n++];
            roomInfo.id = int.Parse(inData[n++]);
            roomInfo.userCount = int.Parse(inData[n++]);
            roomInfo.maxUsers = int.Parse(inData[n++]);
            roomInfo.spectatorCount = int.Parse(inData[n++]);
            roomInfo.maxSpectators = int.Parse(inData[n++]);
            roomInfo.isPrivate = (inData[n++] == "1");
            roomInfo.isMinigame = (inData[n++] == "1");
            roomInfo.isLimbo = (inData[n++] == "1");
            roomInfo.isTemp = (inData[n++] == "1");

            string localizedRoomName = inData[n++];
            string localizedRoomDescription = inData[n++];

            UserInfo.Me.AvatarInvId = int.Parse(inData[n++]);
            int userCount = int.Parse(inData[n++]);
            n++; // segment

            // When the reply ends before index 20, the shard is taken from the text after '#' in
            // the room name, so "a.b#7" gives 7; a name without '#' leaves the shard unchanged.
            if (inData.Length > n) // legacy new chart throwover
            {
                UserInfo.Me.Shard = int.Parse(inData[n++]);
            }
            else // grab it from the room name
            {
                string[] roomNameArray = roomInfo.name.Split('#');
                if (roomNameArray.Length > 1)
                {
                    UserInfo.Me.Shard = int.Parse(roomNameArray[1]);
                }
            }

            var levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(levelDefID, true);

            // An unknown level def aborts the join with the generic error string and clears the
            // pending state, so new joins can be sent.
            if (levelDef == null)
            {
                Dbg.LogError("Error loading level def for room join! levelDefID=" + levelDefID);
                MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.rj.error", new object[] { "message", string.Empty, "defID", "17102" }));
                _joinRoomName = string.Empty;
                _denJoinPending = false;
                return;
            }

            // handle join room - room does not exist/ and/or loaded on failed daily free jam
            if (levelDefID == "28929")
            {
                // The room name is expected as prefix|denDefID,jamName#...; for "x|12,Sam#3" the
                // split gives denDefID "12" and jamName "Sam".
                string[] nameData = roomInfo.name.Split('|', '#')[1].Split(',');

                string denDefID = nameData[0];
                string jamName = nameData[1];

                // levelDefID is then replaced by the den's levelRef, so "Network.rj" carries the
                // den's level while levelDef still holds the original def.
                DenDef denDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(denDefID, true);

                // level def to switch to
                levelDefID = denDef.levelRef;

                localizedRoomName = LocalizationChartData.Format("28957", jamName);
                localizedRoomDescription = string.Empty;
            }
            else if (levelDef.levelType == ELevelType.DEN)
            {
                // In a den, the owner sees a fixed string instead of their own name; the
                // comparison ignores case.
                if (localizedRoomName.Equals(UserInfo.Me.UserName, System.StringComparison.OrdinalIgnoreCase))
                {
                    localizedRoomName = LocalizationChartData.GetString("21145");
                }
                else
                {
                    // A name containing '-' is shown as the same localized string the minigame
                    // invite uses for DiscoveringJamaa names, then wrapped in the den title
                    // format.
                    if (localizedRoomName.Contains("-"))
                    {
                        localizedRoomName = LocalizationChartData.GetString("20970");
                    }

                    localizedRoomName = LocalizationChartData.Format("28956", localizedRoomName);
                }
            }

            // Without a HUD the title update is skipped, and the join still proceeds.
            if (UI_HUD.instance)
            {
                UI_HUD.instance.SetRoomName(localizedRoomName, localizedRoomDescription);
            }

            // A changed chart version is stored and a chart reload is requested; "Network.rj" is
            // dispatched afterward either way.
            if (chartVersionCheck != NetworkManager.ServerChartVersion)
            {
                NetworkManager.ServerChartVersion = chartVersionCheck;
                MessageDispatcher.SendMessage("Network.OnDownloadAndReloadCharts");
            }

            MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.rj", new object[] { "defID", levelDefID, "room", roomInfo }));
        }
        else
        {
            // On failure, index 3 holds an error code or a raw message, which selects the branch
            // below; defID stays null unless a branch sets it.
            string loginErrorMessage = inData[n++];
            string defID = null;

            if (loginErrorMessage == "N")
            {
                string newServer = inData[n++];

                // The literal "null" means there is no server to move to, and the join is
                // abandoned without an error message.
                if (newServer == "null")
                {
                    _joinRoomName = string.Empty;
                    _denJoinPending = false;
                    return;
                }

                // OnSwitchServer removes this listener, so it fires once per redirect. Returning
                // here keeps _joinRoomName and _denJoinPending for that replay.
                MessageDispatcher.AddListener("Network.OnSwitchServer", OnSwitchServer);

                NetworkManager.SwitchServer(newServer);
                return;
            }
            else
            {
                if (loginErrorMessage == "A")
                {
                    // Index 4 names the room that refused the avatar, and its allowed avatars are
                    // listed one per line in the error text; if that def is unknown, the message
                    // stays "A".
                    string roomDefID = inData[n++];

                    var roomDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(roomDefID, true);

                    if (roomDef != null)
                    {
                        var avatarCheck = new StringBuilder();

                        for (int i = 0; i < roomDef.allowedAvatars.Count; ++i)
                        {
                            var refAvatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(roomDef.allowedAvatars[i], true);

                            avatarCheck.AppendLine(LocalizationChartData.GetString(refAvatarDef.localizedNameID));
                        }

                        loginErrorMessage = LocalizationChartData.Format("18690", avatarCheck.ToString());
                    }
                }
                else
                {
                    // Codes starting with DJE, and the exact codes below that set null, send the
                    // error with a null defID.
                    if (loginErrorMessage.IndexOf("DJE") == 0) // den join error
                    {
                        defID = null;
                    }
                    else if (loginErrorMessage == "BSJ") // buddy join error
                    {
                        defID = "17102";
                    }
                    else if (loginErrorMessage == "SSJ")
                    {
                        defID = "18666";
                    }
                    else if (loginErrorMessage == "CSJ") // crew join error
                    {
                        defID = null;
                    }
                    else if (loginErrorMessage == "QSJL") // quest level error
                    {
                        defID = null;
                    }
                    else if (loginErrorMessage == "BQSJ") // buddy quest level error
                    {
                        defID = null;
                    }
                    else if (loginErrorMessage == "RQJF") // rival quest join error
                    {
                        defID = null;
                    }
                    else if (loginErrorMessage == "SQQJ") // spawn questline queen join error
                    {
                        defID = null;
                    }
                    else if (loginErrorMessage == "LC")
                    {
                        // Copied now because the popup callback runs after this handler has
                        // cleared _joinRoomName at its end.
                        string roomName = _joinRoomName;
                        // Index 4 carries the account's language ID; languages not listed fall
                        // back to the English text.
                        LanguageId accountLanguageId = (LanguageId)int.Parse(inData[n++]);

                        string languageName = LocalizationChartData.GetLanguageString(accountLanguageId);

                        string inAccountWindowText = string.Empty;

                        switch (accountLanguageId)
                        {
                            case LanguageId.English:
                            default:
                                inAccountWindowText = LocalizationChartData.GetString("27431"); // NETWORK_ROOM_LC_POPUP_EN
                                break;
                            case LanguageId.Spanish:
                                inAccountWindowText = LocalizationChartData.GetString("27428"); // NETWORK_ROOM_LC_POPUP_ES
                                break;
                            case LanguageId.Portuguese:
                                inAccountWindowText = LocalizationChartData.GetString("27427"); // NETWORK_ROOM_LC_POPUP_PT
                                break;
                            case LanguageId.French:
                                inAccountWindowText = LocalizationChartData.GetString("27430"); // NETWORK_ROOM_LC_POPUP_FR
                                break;
                            case LanguageId.German:
                                inAccountWindowText = LocalizationChartData.GetString("27432"); // NETWORK_ROOM_LC_POPUP_DE
                                break;
                        }

                        // add language name text to account name and currency text to account currency
                        inAccountWindowText = string.Format(inAccountWindowText, string.Empty, languageName);

                        string popupText = LocalizationChartData.Format("27429", string.Empty, languageName, inAccountWindowText);

                        WindowManager.QueuePopupYesNo(popupText, string.Empty, button =>
                        {
                            // Only the yes button acts; declining leaves the error message as the
                            // only result.
                            if (button == "btn_yes")
                            {
                                UI_Window_Account_Login.AutoLoginOnNextOpen = true;
                                UI_Window_Account_Login.AutoLoginRoomName = roomName;

                                //Set the selected language
                                SingletonManagerBase<GlobalSettingsManager>.instance.language = LocalizationChartData.LanguageIdToSystemLanguage(accountLanguageId);
                                UserInfo.Me.AccountLanguageId = LocalizationChartData.SystemLanguageToLanguageId(SingletonManagerBase<GlobalSettingsManager>.instance.language);

                                SharedUtils.CoreReset(SplashError.NONE);

                                // By now _joinRoomName is empty, so the replayed request passes
                                // the guard unless another join has started. Names starting with
                                // "den" go through DenXtHandler, and others are sent flagged as
                                // buddy-card joins.
                                if (roomName.StartsWith("den"))
                                {
                                    DenXtHandler.RequestJoinDen(roomName, -1, false, true);
                                }
                                else
                                {
                                    RequestJoinRoom(roomName, false, true);
                                }
                            }
                        },
                                                        LocalizationChartData.GetString("2550"),
                                                        LocalizationChartData.GetString("2551"));
                    }
                    else if (loginErrorMessage == "DPFM")
                    {
                        var def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446", true);

                        // The target is cleared before the new request is made, since a request
                        // is ignored while one is pending; the request then sets _joinRoomName to
                        // the fallback room. The return skips the error message and the cleanup
                        // at the end.
                        _joinRoomName = string.Empty;
                        _denJoinPending = false;
                        RequestJoinRoom(def);

                        return;
                    }
                    else
                    {
                        // Only the exact full-room text gets its own string ID; any other message
                        // maps to the generic one.
                        switch (loginErrorMessage)
                        {
                            case "This room is currently full":
                                defID = "17101";
                                break;
                            default:
                                defID = "17102";
                                break;
                        }
                    }
                }
            }

            // Reached by every failure except the redirect, the "null" server and DPFM, which
            // return earlier; the LC popup is queued alongside this error.
            MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.rj.error", new object[] { "message", loginErrorMessage, "defID", defID }));
        }

        // Clears the guard so new joins are accepted again; this also runs after a successful
        // join.
        _joinRoomName = string.Empty;
        _denJoinPending = false;
    }

    private static void OnSwitchServer(IMessage inMsg)
    {
        MessageDispatcher.RemoveListener("Network.OnSwitchServer", OnSwitchServer);

        // _denJoinPending picks the replay: a den join with the stored name, or a room join.
        if (_denJoinPending)
        {
            DenXtHandler.RequestJoinDen(_joinRoomName, -1, false, false);
        }
        else
        {
            // Anything from '@' on is dropped, so "a.b#3@x" is retried as "a.b#3". isNodeSwitch
            // lets the request pass even though _joinRoomName still holds the old target.
            string[] roomNameArray = _joinRoomName.Split('@');

            RequestJoinRoom(roomNameArray[0], true, false);
        }
    }

    private void OnLevelLoaded(IMessage inMsg)
    {
    }

    #endregion
}
