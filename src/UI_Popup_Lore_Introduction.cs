/*
 * Lore introduction popup. It writes 3 to user variable "20515" when opened. It reveals
 * groupDoneLoading only after groupLoading has been switched off by other code.
 */
using FENSANOR;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Lore_Introduction : UIPopup
{
    #region Public Editor Fields

    [SerializeField]
    public UITexture textureLogo;
    [SerializeField]
    public GameObject groupLoading;
    [SerializeField]
    public GameObject groupDoneLoading;

    #endregion

    #region Fields

    private bool _loading = true;

    #endregion

    #region Event Callbacks

    protected override void OnOpen()
    {
        base.OnOpen();
        UserInfo.Me.SetUserVar("20515", 3, true, false);
    }

    #endregion

    #region Update Functions

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        // Frees the logo texture's memory, then clears the widget's reference to the unloaded
        // asset.
        Resources.UnloadAsset(textureLogo.mainTexture);
        textureLogo.mainTexture = null;
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // Latches: after groupLoading is first seen inactive, _loading stays false even if the
        // group is shown again.
        if ((!groupLoading.activeSelf) && _loading)
        {
            _loading = false;
        }
        SharedUtils.SetActiveUI(groupDoneLoading, !_loading);
    }

    #endregion

    #region Button Events

    public void BtnClicked_Close()
    {
        Close();
    }

    #endregion

    #region Event Functions

    protected override void OnClose()
    {
        base.OnClose();
    }

    #endregion
}
