/*
 * Shows an incoming minigame PvP invite with a splash image and a localized line naming the sender
 * and the game. Open asks the window manager for the window and calls Setup. Setup subscribes to
 * two network messages, starts loading the game's splash texture, and formats the text. Accept and
 * Decline send one reply, guarded by _messageSent; Accept closes all windows and Decline closes
 * this one. Either network message closes the popup, and OnClose removes the listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Popup_GameInvite : UIWindow
{
    [RootSelector("Localization", "LocalizationChartData", false, true)]
    public string			localizationDefID;

    public UILabel			labelNotification;
    public UITexture		imageSplash;
    public GameObject		groupLoading;
    
    private MiniGameDef		_miniGameDef;
    private bool			_messageSent = false;

    public void Setup(string inGameDefId, string inUserName)
    {
        // Both messages route to the same handler, and listeners are added on every Setup, so each
        // Setup relies on a later close to remove them.
        MessageDispatcher.AddListener("Nework.mpic", OnPvpStartOrCancel);
        MessageDispatcher.AddListener("Network.ms", OnPvpStartOrCancel);
        _messageSent = false;
        
        _miniGameDef = MiniGameChartData.GetDefWithDefID(inGameDefId);
        GCR.instance.StartCoroutine(SetTexture());

        // The localized template receives the user name as {0} and the game's localized name as
        // {1}.
        var text = string.Format(LocalizationChartData.GetString(localizationDefID), inUserName, LocalizationChartData.GetString(_miniGameDef.localizedNameID));
        labelNotification.text = text;
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        // Dropping the texture on disable releases the reference to the loaded splash.
        imageSplash.mainTexture = null;
    }

    protected override void OnClose()
    {
        base.OnClose();
        MessageDispatcher.RemoveListener("Nework.mpic", OnPvpStartOrCancel);
        MessageDispatcher.RemoveListener("Network.ms", OnPvpStartOrCancel);
    }

    public IEnumerator SetTexture()
    {
        Loading(true);
        LevelDef levelDef = LevelChartData.GetDefWithDefID(_miniGameDef.levelRef);
        var path = "Levels/" + levelDef.defName + "/_IconSplash";
        Texture asset = null;
        // The callback stores the loaded texture, and it is assigned only after the load coroutine
        // finishes; the loading group stays visible until then.
        yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture>(path, (loadedAsset) => { asset = loadedAsset; }));
        imageSplash.mainTexture = asset;
        Loading(false);
    }
    
    public void BtnClicked_Accept()
    {
        // Only the first answer is sent, so a double tap or pressing both buttons cannot send two
        // replies.
        if(!_messageSent)
        {
            _messageSent = true;
            MinigameXtHandler.sendMinigamePvpInviteReply(_miniGameDef.defID, true);
            WindowManager.CloseAll();
        }
    }

    public void BtnCliked_Decline()
    {
        if(!_messageSent)
        {
            _messageSent = true;
            MinigameXtHandler.sendMinigamePvpInviteReply(_miniGameDef.defID, false);
            Close();
        }
    }

    /// <summary>
    /// Both listeners are removed before Close, so a second incoming message cannot call Close
    /// again.
    /// </summary>
    private void OnPvpStartOrCancel(IMessage inMessage)
    {
        MessageDispatcher.RemoveListener("Nework.mpic", OnPvpStartOrCancel);
        MessageDispatcher.RemoveListener("Network.ms", OnPvpStartOrCancel);
        Close();
    }
    
    public static void Open(string inMinigameDefId, string inUserName)
    {    
        // Setup runs only after the window is available and only if it is the expected popup type.
        WindowManager.OpenWindow("UI_Popup_GameInvite", delegate(UIWindow downloadedWindow)
        { 
            UI_Popup_GameInvite popup = downloadedWindow as UI_Popup_GameInvite;
            if (popup != null)
            {
                popup.Setup(inMinigameDefId, inUserName);
            }
        });
    }

    void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
