/*
 * Out-of-gems popup with two exits. Each one first closes all windows and shows the HUD loading
 * indicator. It then opens either the IAP window for the single item "27747" or the games window.
 */
using FENSANOR;
using FENSANOR.NGUI;
using System.Collections.Generic;

public class UI_Popup_NeedGems : UIPopup
{
    #region Public Functions
    public void BtnClicked_BuyMore()
    {
        WindowManager.CloseAll();
        UI_HUD.instance.Loading(true);
        List<string> clickIDs = new List<string>();
        clickIDs.Add("27747");
        IAPDef iapDef = ChartDataObject<IAPDef, IAPChartData>.GetDefWithDefID("27747", true);
        UI_Window_IAP.Open(clickIDs, iapDef);
    }

    public void BtnClicked_GotoGames()
    {
        WindowManager.CloseAll();
        UI_HUD.instance.Loading(true);
        WindowManager.OpenWindow("UI_Window_Games");
    }
    #endregion
}
