using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// Actions menu that lays out as a vertical column beside the chat keyboard when the keyboard is
/// open, and as a horizontal row otherwise.
/// </summary>
public class UI_Window_Actions : UIWindow {

    public UIGrid grid;
    public Transform parentChatNotOpen;
    public UIWidget parentChatOpen;

    /// <summary>
    /// Static so OpenFromKeyboard can set it before the window instance exists; OnClose restores
    /// its icon and clears it.
    /// </summary>
    static KeyboardKeyInfo _keyboardKeyInfo;

    protected override void OnOpen () {
        base.OnOpen();
        if (KeyboardManager.instance != null && KeyboardManager.instance.IsOpen) {
            // The parent GameObject that is going to be the parent of the menu
            if (KeyboardManager.instance.chatchatKeyboardBackground != null) {
                Transform parent = KeyboardManager.instance.chatchatKeyboardBackground.transform;
                parentChatOpen.SetAnchor(parent);
                parentChatOpen.leftAnchor.absolute = 0;
                parentChatOpen.rightAnchor.absolute = 0;
                // Leaves 121 units at the bottom of the keyboard background uncovered.
                parentChatOpen.bottomAnchor.absolute = 121;
                parentChatOpen.topAnchor.absolute = 0;
            }

            // the grid is will of the menu is going to be parent on this reference
            grid.transform.parent = parentChatOpen.transform;
            grid.transform.localPosition = Vector3.zero;

            // Give the desired orientation of the menu
            grid.arrangement = UIGrid.Arrangement.Vertical;
            // No wrap limit with a vertical arrangement gives a single column.
            grid.maxPerLine = 0;
            grid.Reposition();
        } else {
            // The parent GameObject that is going to be the parent of the menu
            grid.transform.parent = parentChatNotOpen;
            grid.transform.localPosition = Vector3.zero;

            // Give the desired orientation of the menu
            grid.arrangement = UIGrid.Arrangement.Horizontal;
            // At most six actions per row before wrapping.
            grid.maxPerLine = 6;
            grid.Reposition();
        }
    }

    public static void OpenFromKeyboard (KeyboardKeyInfo inInfo) {
        Dbg.Log("Actions Opened from keyboard");
        WindowManager.OpenWindow("Window_Actions", null);
        _keyboardKeyInfo = inInfo;
        // The keyboard key shows a close icon while the menu is open; OnClose switches it back to
        // the action icon.
        _keyboardKeyInfo.skinIconID = KeyboardSkinID.MenuCloseIcon;
        KeyboardManager.instance.ApplyActiveSkin();
    }

    public void BtnClicked_HostPVP () {
        UI_HUD.instance.Loading(true);
        WindowManager.OpenWindow("UI_Window_PVPGames", null);
    }

    protected override void OnClose () {
        base.OnClose();
        if (_keyboardKeyInfo != null) {
            _keyboardKeyInfo.skinIconID = KeyboardSkinID.ActionIcon;
            KeyboardManager.instance.ApplyActiveSkin();
            _keyboardKeyInfo = null;
        }
    }
}
