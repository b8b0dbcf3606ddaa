/*
 * On click, plays two sounds, then hands this image option to the compose window that Setup
 * assigned.
 */
using UnityEngine;

public class UI_Btn_JagImage : UI_Btn_JagOption
{
	public void BtnClicked_JagImage()
	{
		SingletonManagerBase<AudioManager>.instance.PlaySound("19738", Vector3.zero);
		SingletonManagerBase<AudioManager>.instance.PlaySound("19741", Vector3.zero);
		
		mailComposeWindow.BtnClicked_JagImage(this);
	}
}
