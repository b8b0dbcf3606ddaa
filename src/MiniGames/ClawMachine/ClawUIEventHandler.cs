/*
 * Routes the mini game popup's green and red buttons to the Claw3DGameManager: green exits the
 * game and red cancels the exit.
 */
using UnityEngine;

namespace MiniGames.ClawMachine
{
public class ClawUIEventHandler : MiniGameUIActions {
	//===========================================================================================================================
	// Variables
	//===========================================================================================================================
	
	private Claw3DGameManager gameManager;
	
	//===========================================================================================================================
	// Functions
	//===========================================================================================================================
	public void Start()
	{
		// Caches the manager at Start and switches popups to the mini game UI camera.
		gameManager = Claw3DGameManager.instance;
		
		MiniGamePopupUIManager.UseMiniGameUICamera( true );
	}

	///-----------------------------------------------------------------------------
	///  Red & Green Button Events
	///-----------------------------------------------------------------------------
	public override void ButtonGreen( MiniGamePopupType inType )
	{
		// The popup type is ignored, so any green press exits and any red press cancels.
		gameManager.ExitGame();
	}

	public override void ButtonRed( MiniGamePopupType inType )
	{
		gameManager.CancelExit();
	}
}
}
