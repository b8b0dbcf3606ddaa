/*
 * Runs a claw-machine round as a per-frame state machine in MUpdate. Before a drop, held-direction
 * or tap input moves the crane sideways with a damped velocity, clamped to ±boundsX. DropCrane
 * switches MUpdate to the drop sequence: open the claw, wait for OpenClawFinished plus
 * clawDropDelay, lower it to clawDropDistY, close it, hold for clawHoldDelay, roll the win check,
 * raise it, then show the results. ShowResultsTextFinished passes the outcome to GameOver, and the
 * Success and Failure overrides show the prize or retry popup. ResetCrane clears the drop state
 * between rounds.
 */
using UnityEngine;


namespace MiniGames.ClawMachine
{

public class ClawGameManager : MiniGameBase<ClawGameManager>
{
	//===========================================================================================================================
	// Variables
	//===========================================================================================================================
	
	private Transform _cachedCraneTransform;
	/// <summary>
	/// Horizontal crane speed carried across frames; MUpdate adds moveSpeed per input frame and
	/// multiplies by 0.9 each frame, so it builds up and then coasts to a stop.
	/// </summary>
	private float _velocityX;
	private float _velocityY;
	
	public string startPopupText;
	public string retryPopupText;
	public string resultsLoseText;
	public string resultsWinText;
	
	
	public float moveSpeed;
	/// <summary>
	/// Half-width of the crane's travel: MUpdate clamps the crane's local X to -boundsX..boundsX,
	/// and SetClawPosition clamps tap targets to the same range.
	/// </summary>
	public float boundsX;
	public float clawDropDistY;
	public float clawDropSpeed;
	public float clawDropDelay;  // the time to wait after the claw opens to start dropping
	public float clawHoldDelay;  // how long to pause after reaching bottom before identifying winner
	public float moveToXPos; // the X position of new spot when user hits ANYWHERE
	public bool setToMove;  // is the user hits anywhere on screen this is set to true to move the claw automatically
	/// <summary>
	/// Direction flags chosen by SetClawPosition; MUpdate clears each one once the crane reaches or
	/// passes moveToXPos.
	/// </summary>
	public bool setMoveLeft;
	public bool setMoveRight;
	
	public bool moveLeft;
	public bool moveRight;
	
	private bool _winnerCheck;
	private bool _isWinner;
	/// <summary>
	/// True from StartGame until ShowResultsTextFinished, and gates ShowResultsText, which MUpdate
	/// calls on every frame once the claw is back up.
	/// </summary>
	private bool _gameActive;
		
	//===========================================================================================================================
	// UI Variables
	//===========================================================================================================================
	
	// Start/Retry Popup
	public GameObject menuPopUp;
	public UILabel menuPopLabel;
	
	public GameObject groupButtonFX;
	public GameObject groupCraneStarted;
	
	public GameObject winnerPopUp;
	public UILabel prizeNameLabel;
	public string prizeName;
	
	// Results Text
	public GameObject resultsObj;
	public UILabel resultsLabel;
	
	public GameObject winFX;
	
	public GameObject goTextObj;
	
	public UIButton dropButton;
	public UIButton leftButton;
	public UIButton rightButton;
	public BoxCollider touchArea;
	
	//===========================================================================================================================
	// Claw Playfield Variables
	//===========================================================================================================================
	
	public Transform crane;
	public GameObject giftObj;
	
	private bool _canDropClaw; // used for after the claw opens fully
	private bool _clawDropping;
	/// <summary>
	/// Latches when the claw reaches clawDropDistY, so the descent never resumes during that drop
	/// even after the claw starts to rise.
	/// </summary>
	private bool _clawDropped;
	private float _clawStartPosY;
	private float _clawDelayCounter;
	
	public Transform craneClaw;
	public UITweener clawLeft;
	public UITweener clawRight;
		
	//===========================================================================================================================
	// Functions
	//===========================================================================================================================

	///-----------------------------------------------------------------------------
	///  Start
	///-----------------------------------------------------------------------------	
	public override void MStart()
	{
		base.MStart();
		
		Dbg.LogWarning("Start: ClawGameManager");
		
		_cachedCraneTransform = crane.transform;
		_clawStartPosY = craneClaw.localPosition.y;
		// The hold countdown starts full, and ResetCrane refills it before each drop.
		_clawDelayCounter = clawHoldDelay;
		
		// *** Start *** //
		InitGame();
	}
	
	public void DropCrane()
	{
		// Switches MUpdate from steering to the drop sequence; steering input is ignored until
		// ResetCrane clears this.
		_clawDropping = true;
		
		groupCraneStarted.SetActive( true );
		groupButtonFX.SetActive( false );
	}

	public void AcceptPrize()
	{
		// Builds a Prize with a fixed name and no icon, hands it to GivePrize, then returns to the
		// start popup.
		MiniGameBase.Prize prize = new MiniGameBase.Prize();
		prize.name = "prize";
		prize.icon = null;
		
		GivePrize( prize );

		// *** Start *** //
		InitGame();
	}
	
	public void DenyPrize()
	{
		// *** Start *** //
		InitGame();
	}
	
	public void MenuYes()
	{
		Replay();
		
		menuPopUp.SetActive( false );
		// *** Start *** //
		StartGame();
	}

	public void MenuNo()
	{
		ExitGame();
	}
	
	private void InitGame()
	{
		menuPopLabel.text = startPopupText;
		_gameActive = false;
		
		ControlsEnabled( false );
		
		menuPopUp.SetActive( true );
		winnerPopUp.SetActive( false );
		
		resultsObj.SetActive( false );
		goTextObj.SetActive( false );
		winFX.SetActive( false );
		
		groupButtonFX.SetActive( false );
		groupCraneStarted.SetActive( false );
		
		ResetCrane();
	}
	
	public override void StartGame() // Start New Game
	{
		base.StartGame();
		
		_gameActive = true;
		
		ControlsEnabled( true );
		
		goTextObj.SetActive( true );
		
		groupCraneStarted.SetActive( false );
	}
	
	public override void Success()
	{
		base.Success();
		
		ControlsEnabled( false );
		
		prizeNameLabel.text = prizeName;
		winnerPopUp.SetActive( true );
	}
	
	public override void Failure()
	{
		base.Failure();
		
		// Failure reuses the menu popup with the retry text, so MenuYes starts another round and
		// MenuNo exits.
		menuPopLabel.text = retryPopupText;
		menuPopUp.SetActive( true );
		
		ControlsEnabled( false );
		
		ResetCrane();
	}
	
	private void ControlsEnabled( bool inEnabled )
	{
		dropButton.enabled = inEnabled;
		leftButton.enabled = inEnabled;
		rightButton.enabled = inEnabled;
		touchArea.enabled = inEnabled;
	}
	
	private void ResetCrane()
	{
		// Clears all drop flags, any pending tap move and the hold countdown, and hides the gift;
		// neither the crane's X nor the claw's Y is moved here.
		_canDropClaw = false;
	
		_clawDropping = false;
		_clawDropped = false;
		_winnerCheck = false;
		_clawDelayCounter = clawHoldDelay;
		
		setToMove = false;
		setMoveRight = false;
		setMoveLeft = false;
		
		giftObj.SetActive( false );
	}
	
	// Use 50% chance to be a winner
	private void CheckForWinner()
	{
		if( !_winnerCheck )
		{
			_winnerCheck = true;
			
			// create a base to 10
			int random = UnityEngine.Random.Range( 0, 10 );
	
			// Integer Random.Range excludes its upper bound, so random is 0 to 9 and values 0 to 4
			// win: 5 of 10, a 50% chance. A win also shows the gift object.
			if( random < 5)
			{
				giftObj.SetActive( true );
				_isWinner = true;
			}
			else
			{
				_isWinner = false;
			}
		}
	}
	
	private void ShowResultsText()
	{
		ControlsEnabled( false );
		
		setToMove = false;
		setMoveRight = false;
		setMoveLeft = false;
		
		if(_isWinner)
		{
			resultsLabel.text = resultsWinText;
			
			winFX.SetActive( true );
		}
		else
		{
			resultsLabel.text = resultsLoseText;
		}
		
		resultsObj.SetActive( true );
	}
	
	public void ShowResultsTextFinished()
	{
		// Clearing _gameActive stops MUpdate from calling ShowResultsText again on later frames.
		_gameActive = false;
		resultsObj.SetActive( false );
		
		// Re-enables and rewinds the results tween so it plays from the start the next time the
		// object is shown.
		resultsObj.GetComponent<UITweener>().enabled = true;
		resultsObj.GetComponent<UITweener>().ResetToBeginning();
		
		winFX.SetActive( false );
		
		if( _isWinner )
		{
			GameOver( EWinCondition.SUCCESS );
		}
		else
		{
			GameOver( EWinCondition.FAILURE );
		}
	}
	
	public void GoTextFinished()
	{
		goTextObj.SetActive( false );
		
		goTextObj.GetComponent<UITweener>().enabled = true;
		goTextObj.GetComponent<UITweener>().ResetToBeginning();
		
		groupButtonFX.SetActive( true );
	}
	
	public void SetClawPosition( float inX )
	{
		setToMove = true;
		moveToXPos = inX;
		
		// Clamps the tap target to the travel bounds: with boundsX 5, an inX of 7 gives 5 and an
		// inX of -8 gives -5.
		if( moveToXPos > boundsX )
		{
			moveToXPos = boundsX;
		}
		else if( moveToXPos < -boundsX )
		{
			moveToXPos = -boundsX;
		}
		
		// Direction comes from the sign of the target X; a target of exactly 0 sets neither flag.
		if( moveToXPos > 0 )
		{
			setMoveRight = true;
		}
		else if( moveToXPos < 0 )
		{
			setMoveLeft = true;
		}
	}
	
	private void CloseClaw() // Simple animation
	{
		clawLeft.PlayReverse();
		clawRight.PlayReverse();
	}
	
	private void OpenClaw() // Simple animation
	{
		clawLeft.PlayForward();
		clawRight.PlayForward();
	}
	
	public void OpenClawFinished()
	{
		if(!_canDropClaw)
		{
			StartCoroutine( DropClawOnDelay( clawDropDelay ) );
		}
	}
	
	private System.Collections.IEnumerator DropClawOnDelay( float delayTime )
	{
		yield return new WaitForSeconds( delayTime );
		
		_canDropClaw = true;
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		if(!_clawDropping)
		{
			if( moveLeft )
			{
				_velocityX -= moveSpeed;
			}
			else if( moveRight )
			{
				_velocityX += moveSpeed;
			}
			
			// Damping example: with moveSpeed 1 and left held, velocity goes -0.9, then -1.71, and
			// settles near -9, about nine times moveSpeed.
			_velocityX *= 0.9f;
			
			// A tap move adds moveSpeed each frame toward the target until the crane reaches or
			// passes it; coasting and held-button movement apply only when no tap move is pending.
			if( setToMove)
			{
				if( setMoveRight )
				{
					if( _cachedCraneTransform.localPosition.x >= moveToXPos )
					{
						setToMove = false;
						setMoveRight = false;
					}
					else
					{
						_velocityX += moveSpeed;
						_cachedCraneTransform.Translate( _velocityX * Time.deltaTime, 0, 0 );
					}
				}
				else if( setMoveLeft )
				{
					if( _cachedCraneTransform.localPosition.x <= moveToXPos )
					{
						setToMove = false;
						setMoveLeft = false;
					}
					else
					{
						_velocityX -= moveSpeed;
						_cachedCraneTransform.Translate( _velocityX * Time.deltaTime, 0, 0 );
					}
				}
			}
			else
			{
				_cachedCraneTransform.Translate( _velocityX * Time.deltaTime, 0, 0 );
			}
			
			if( _cachedCraneTransform.localPosition.x <= -boundsX )
			{
				_cachedCraneTransform.localPosition = new Vector3( -boundsX, _cachedCraneTransform.localPosition.y, _cachedCraneTransform.localPosition.z );
			}
			else if( _cachedCraneTransform.localPosition.x >= boundsX )
			{
				_cachedCraneTransform.localPosition = new Vector3( boundsX, _cachedCraneTransform.localPosition.y, _cachedCraneTransform.localPosition.z );
			}
		}
		else // _clawDropping is TRUE
		{
			OpenClaw();
			
			if( _canDropClaw )
			{
				// Descends while local Y is at or above clawDropDistY, then the else branch
				// latches _clawDropped and closes the claw.
				if( craneClaw.localPosition.y >= clawDropDistY && !_clawDropped )
				{
					craneClaw.Translate( 0, -clawDropSpeed * Time.deltaTime, 0 );
				}
				else
				{
					_clawDropped = true;
					CloseClaw();
					
					// Counts down clawHoldDelay at the bottom; a 1.5 second hold at 60 frames per
					// second lasts about 90 frames before the win check.
					if( _clawDelayCounter <= 0)
					{
						CheckForWinner();
						
						// Raises the claw until its local Y passes the start height recorded in
						// MStart, then the results are shown.
						if( craneClaw.localPosition.y <= _clawStartPosY )
						{
							// moving claw back up
							craneClaw.Translate( 0, clawDropSpeed * Time.deltaTime, 0 );
						}
						else
						{
							if( _gameActive )
							{
								// This is where we can show the results text (winner, loser)
								ShowResultsText();
							}
						}
					}
					else
					{
						_clawDelayCounter -= Time.deltaTime;
					}
				}
				
			}
			
		}
		
	}
}
}
