/*
 * Clicking passes this stamp to the compose window given in Setup, then plays a sound.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Btn_JagStamp : UI_Btn_JagOption
{
	public void BtnClicked_JagStamp()
	{
		mailComposeWindow.BtnClicked_JagStamp(this);
		SingletonManagerBase<AudioManager>.instance.PlaySound("19736", Vector3.zero);
	}
}
