/*
 * Tests pets and peck offline after skipping into the world. The pet shop moves from customize to
 * a generated name and closes. The test pet switches between following and idle as its owner runs
 * and stops. The speed-test dummy spawns near the player, Peck scales in and turns toward the
 * player, and PeckTracker reparents to an edge holder when its target leaves the view. Most waits
 * are bounded loops of single steps, and the assert after each loop reports the state it reached.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Offline: the pet shop, the test pet that follows its owner, the speed-test dummy, Peck and its tracker.</summary>
public class PetTests
{
	[Fact]
	public void ThePetShopGoesFromCustomizingToANameAndCloses()
	{
		World.SkipAs();
		Program.Run("click UI_HUD.BtnClicked_Map");
		Program.Run("click UI_Btn_MapItem[PetStore].BtnClicked_Travel");
		// The pet store level is reached through the map, and the test waits for both the level id
		// and the load.
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "35500" && SingletonManagerBase<LevelManager>.instance.levelLoaded);
		Program.Run("click StoreManager2D.BtnClicked_Open");
		ServerTests.StepUntil(() => UI_Window_PetShop_Customize.instance != null);
		Assert.Equal("Puppy", UI_Window_PetShop.instance.spawnedPetInfo.LocalizedName);

		Program.Run("click UI_Window_PetShop.BtnClicked_Next");
		// Thirty frames are waited after Next before the generated name is read from the screen.
		Program.Run("wait 30");
		// Two name parts, one from each wheel.
		Assert.Matches("label_generatedName: [A-Z][a-z]+ [A-Z][a-z]+\n", Program.Screen());
		Assert.False(WindowManager.GetWindow("UI_Window_PetShop_Customize").IsOpen);
		// Next on the name step does nothing: buying is the purchase button's.
		Program.Run("click UI_Window_PetShop.BtnClicked_Next");
		Assert.True(WindowManager.GetWindow("UI_Window_PetShop_CreateName").IsOpen);
		Assert.True(UI_Window_PetShop.instance.groupButtonPurchase.activeSelf && !UI_Window_PetShop.instance.groupButtonNext.activeSelf);

		Program.Run("click UI_Window_PetShop.BtnClicked_Close");
		// Close destroys the shop, leaving no instance, and closes the name window that was open.
		Assert.Null(UI_Window_PetShop.instance);
		Assert.False(WindowManager.GetWindow("UI_Window_PetShop_CreateName").IsOpen);
	}

	[Fact]
	public void TheTestPetFollowsItsOwnerWhileItRunsAndIdlesWhenItStops()
	{
		World.SkipAs();
		Actor_Pet pet = null;
		// The pet is spawned some frames after the world loads, so it is looked up each step until
		// it exists.
		ServerTests.StepUntil(() => (pet = Object.FindObjectOfType<Actor_Pet>()) != null);
		Actor_Pet_StateMachine brain = pet.GetComponent<Actor_Pet_StateMachine>();
		Assert.Same(Avatar_Local.instance, pet.OwnerActor);
		Assert.Equal(Actor_Pet_StateMachine.PetAIStateFollowOwner.FollowOwner_Idle, brain.State);

		// Running owner (speed 0.1 or more when the idle wait ends): the pet follows.
		Program.Run("press 900 600");
		// Up to 200 frames are allowed for the owner to reach running speed and the idle wait to
		// end.
		for (int i = 0; i < 200 && !Equals(brain.State, Actor_Pet_StateMachine.PetAIStateFollowOwner.FollowOwner_Follow); i++) Program.Step(1);
		Assert.Equal(Actor_Pet_StateMachine.PetAIStateFollowOwner.FollowOwner_Follow, brain.State);
		Vector3 start = pet.transform.position;
		Program.Step(60);
		// The message on failure is the pet's distance from the owner, not the distance it moved.
		Assert.True(Vector3.Distance(pet.transform.position, start) > 2f, Vector3.Distance(pet.transform.position, Avatar_Local.instance.transform.position).ToString());

		// Stopped owner (speed under 0.3): back to idle.
		Program.Run("release");
		// Up to 90 frames are allowed for the pet to drop back to idle after the owner stops.
		for (int i = 0; i < 90 && !Equals(brain.State, Actor_Pet_StateMachine.PetAIStateFollowOwner.FollowOwner_Idle); i++) Program.Step(1);
		Assert.Equal(Actor_Pet_StateMachine.PetAIStateFollowOwner.FollowOwner_Idle, brain.State);
	}

	[Fact]
	public void ASpeedTestDummyAppearsNearThePlayerAndPeckAppearsFacingThePlayer()
	{
		World.SkipAs();
		AvatarManager.CreateSpeedTestDummy();
		Actor_Dummy dummy = Object.FindObjectOfType<Actor_Dummy>();
		Assert.Equal("Dummy", dummy.info.userInfo.UserName);
		Vector3 offset = dummy.transform.position - Avatar_Local.instance.transform.position;
		// The dummy is placed within 10 units of the player on both x and z.
		Assert.True(Mathf.Abs(offset.x) <= 10f && Mathf.Abs(offset.z) <= 10f, offset.ToString());

		new GameObject("AJFX_PeckAppear").AddComponent<ParticleSystem>();
		// The dummy stands five units along +x from the player, so facing the player means facing
		// -x.
		dummy.transform.position = Avatar_Local.instance.transform.position + new Vector3(5f, 0f, 0f);
		dummy.transform.rotation = Quaternion.identity;
		Peck peck = dummy.gameObject.AddComponent<Peck>();
		Program.Step(2);
		// Peck starts at zero scale and stays there until Appear is called.
		Assert.Equal(Vector3.zero, peck.transform.localScale);
		peck.Appear();
		Program.Step(20);
		// Twenty frames after Appear it is still at zero, and by fifty it has reached full scale.
		Assert.Equal(Vector3.zero, peck.transform.localScale);
		Program.Step(30);
		Assert.Equal(Vector3.one, peck.transform.localScale);
		// Facing the player (towards -x) grows each frame.
		Assert.True(Vector3.Dot(peck.transform.forward, Vector3.left) > 0.5f, peck.transform.forward.ToString());
	}

	[Fact]
	public void ThePeckTrackerShowsWhenItsTargetLeavesTheViewAndHidesWhenItComesBack()
	{
		World.SkipAs();
		Transform camera = PlayerCamera.instance.cachedCamera.transform;
		GameObject target = new GameObject("Peck");
		target.AddComponent<BoxCollider>();
		target.transform.position = camera.position + camera.forward * 5f;
		// The holders, pointer and tween are set by hand before setTarget and toggleTracking,
		// since the tracker uses them once it tracks.
		PeckTracker tracker = new GameObject("Tracker").AddComponent<PeckTracker>();
		tracker.rightHolder = new GameObject("Right").transform;
		tracker.leftHolder = new GameObject("Left").transform;
		tracker.pointer = new GameObject("Pointer").transform;
		tracker.tween = tracker.gameObject.AddComponent<TweenScale>();
		tracker.setTarget(target.transform);
		tracker.toggleTracking(true);
		Program.Step(2);
		// With the target five units in front of the camera, the tracker has no holder parent.
		Assert.Null(tracker.transform.parent);

		// Out of view, far along +x from the player: shown on the right, pointing at it.
		target.transform.position = Avatar_Local.instance.transform.position + new Vector3(500f, 0f, 0f);
		Program.Step(2);
		Assert.Same(tracker.rightHolder, tracker.transform.parent);
		Assert.True(tracker.tween.enabled);
		Assert.Equal(180f, tracker.pointer.eulerAngles.z, 1);

		target.transform.position = camera.position + camera.forward * 5f;
		Program.Step(30);
		// Thirty frames after the target returns to view, the tween has gone back to its from
		// value.
		Assert.Equal(tracker.tween.from, tracker.tween.value);
	}
}
