/*
 * Copies a UIJoystick's position into the Claw3DGameManager on every frame so the manager can read
 * stick input.
 */
using UnityEngine;

namespace MiniGames.ClawMachine
{
public class ClawJoystickHandler : MiniGameObject
{
	//===========================================================================================================================
	// Variables
	//===========================================================================================================================
	
	private Claw3DGameManager gameManager;
	
	public UIJoystick joystick;
	
	//===========================================================================================================================
	// Functions
	//===========================================================================================================================
	
	///-----------------------------------------------------------------------------
	///  Awake
	///-----------------------------------------------------------------------------
	public override void MAwake()
	{
		base.MAwake();
		
		// The manager reference is read only once here, so Claw3DGameManager's instance must
		// already be set when MAwake runs.
		gameManager = Claw3DGameManager.instance;
		
		// Replaces any inspector-assigned joystick with the UIJoystick on this same object.
		joystick = GetComponent<UIJoystick>();
	}
	
	///-----------------------------------------------------------------------------
	///  Update
	///-----------------------------------------------------------------------------
	public override void MUpdate()
	{
		// The base update runs first, then the stick position is copied for this frame.
		base.MUpdate();
		
		// Update Values
		gameManager.joystickPos = joystick.position;
	}
}
}
