/*
 * Declares a window that holds a reference to the avatar creation window, with three button click
 * handlers whose bodies are empty.
 */
using UnityEngine;

public class UI_Window_AvatarCreate_FensaRio : FENSANOR.NGUI.UIWindow
{
    public UI_Window_AvatarCreate createWindow;

    public void BtnClicked_Back()
    {
    }

    public void BtnClicked_FensaRioAccount()
    {
    }

    public void BtnClicked_ContinueAsGuest()
    {
    }
}
