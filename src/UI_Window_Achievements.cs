/*
 * Window class with no members of its own beyond UIWindow.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using FENSANOR.NGUI;

public class UI_Window_Achievements : UIWindow {
}
