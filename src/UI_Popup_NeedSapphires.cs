/*
 * Out-of-sapphires popup. One button opens the treasure hunt map; the other closes everything and
 * opens the IAP window.
 */
using FENSANOR.NGUI;

public class UI_Popup_NeedSapphires : UIPopup
{
    #region Public Functions
    public void btnClicked_GotoTreasureHunts()
    {
        UI_HUD.instance.BtnClicked_TreasureHuntMap();
        Close();
    }

    public void BtnClicked_BuySapphires()
    {
        WindowManager.CloseAll();
        UI_HUD.instance.Loading(true);
        WindowManager.OpenWindow("UI_Window_IAP");
    }
    #endregion
}
