/*
 * Checks the script host that tests drive the game with. Click resolves an object by type, an
 * optional bracketed name or label text, and a method with its arguments. Press and release steer
 * the avatar, touch selects, and contact sends collisions both ways. Each test waits up to 600
 * single steps for the avatar or level it needs.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

public class HostTests
{
	[Fact]
	public void AClickPicksTheButtonOfTheNamedObjectAndPassesItsArgs()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		for (int i = 0; i < 600 && Avatar_Local.instance == null; i++) Program.Step(1);
		UIWindow map = WindowManager.OpenWindow("UI_Map");
		Program.Step(2);

		// An unknown bracketed name fails, and the message lists the names that do exist. An extra
		// argument that the method does not take fails as well.
		InvalidOperationException unknown = Assert.Throws<InvalidOperationException>(() => Program.Run("click UI_Btn_MapItem[Jamaa].BtnClicked_Travel"));
		Assert.Contains("World, Tutorial, Coral_Canyons/World, Bunny_Party", unknown.Message);
		Assert.Throws<InvalidOperationException>(() => Program.Run("click UI_Btn_MapItem[World].BtnClicked_Travel now"));

		// The bracket here picks the window by its name, and "true" is passed as the Close
		// argument.
		Program.Run("click UIWindow[UI_Map].Close true");
		Assert.False(map.gameObject.activeSelf);

		// Items of one kind, all "(Clone)", are told apart by the text of their labels.
		WindowManager.OpenWindow("UI_Popup_WhatNext");
		Program.Step(2);
		Program.Run("click UI_Btn_WhatNext[Featured Dens].BtnClicked");
		Assert.True(TestGame.IsOpen("UI_Popup_EpicDens"));
		WindowManager.CloseWindow("UI_Popup_EpicDens");

		WindowManager.OpenWindow("UI_Map");
		Program.Step(2);
		Program.Run("click UI_Btn_MapItem[Tutorial].BtnClicked_Travel");
		// Travel to the tutorial takes several frames, so the loop steps up to 600 times until the
		// level id changes.
		for (int i = 0; i < 600 && SingletonManagerBase<LevelManager>.instance.currentLevelID != "18713"; i++) Program.Step(1);
		Assert.Equal("18713", SingletonManagerBase<LevelManager>.instance.currentLevelID);
	}

	[Fact]
	public void InTheWorldAHeldFingerSteersTheAvatarAndATapSelectsATouchable()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		for (int i = 0; i < 600 && Avatar_Local.instance == null; i++) Program.Step(1);
		Program.Step(30);
		Vector3 start = Avatar_Local.instance.transform.position;

		// Holding at screen point 900,600 for 60 frames moves the avatar more than one unit along
		// both +x and +z.
		Program.Run("press 900 600");
		Program.Step(60);
		Program.Run("release");
		Vector3 moved = Avatar_Local.instance.transform.position - start;
		Assert.True(moved.x > 1f && moved.z > 1f, moved.ToString());

		GameObject stone = new GameObject("Stone");
		stone.AddComponent<BoxCollider>();
		stone.AddComponent<Touchable>().isSelectable = true;
		// The stone is set five units in front of the camera, so the touch ray from the view hits
		// its collider.
		stone.transform.position = PlayerCamera.instance.transform.position + PlayerCamera.instance.transform.forward * 5f;
		Program.Run("touch Stone");
		Assert.Equal(TouchSelectionState.Selected, SingletonManagerBase<TouchManager>.instance.CurrentSelectionState);
	}

	[Fact]
	public void AContactSendsEachSideTheOthersColliderAndAParentCycleIsRefused()
	{
		TestGame.Start(1);
		ClawPlushies tagged = Plushie("Tagged", true), other = Plushie("Other", true);
		tagged.tag = "Player";
		Program.Run("contact Tagged Other");
		// Only the untagged side plays Plushie_Down, because it is the other side of the contact
		// that carries the Player tag.
		Assert.Equal(0f, tagged.plushieAnim["Plushie_Down"].time);
		Assert.True(other.plushieAnim["Plushie_Down"].time > 0f);

		ClawPlushies solid = Plushie("Solid", false);
		Plushie("Wall", false).tag = "Player";
		Program.Run("contact Wall Solid");
		// With neither collider a trigger, the Player-tagged wall does not start the animation on
		// the solid.
		Assert.Equal(0f, solid.plushieAnim["Plushie_Down"].time);

		other.transform.parent = solid.transform;
		// Parenting solid under its own child would form a cycle, so the assignment is refused:
		// solid keeps no parent and other stays under solid.
		solid.transform.parent = other.transform;
		Assert.Null(solid.transform.parent);
		Assert.Same(solid.transform, other.transform.parent);
	}

	/// <summary>
	/// Creates a named object with a box collider, trigger or not, and a ClawPlushies whose
	/// animation component is on the same object.
	/// </summary>
	static ClawPlushies Plushie(string inName, bool inTrigger)
	{
		GameObject go = new GameObject(inName);
		go.AddComponent<BoxCollider>().isTrigger = inTrigger;
		ClawPlushies plushie = go.AddComponent<ClawPlushies>();
		plushie.plushieAnim = go.AddComponent<Animation>();
		return plushie;
	}
}
