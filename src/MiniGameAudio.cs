/*
 * Gives a 2D mini game a singleton audio front end. Static methods forward sound and music
 * requests to AudioManager, and they return null or do nothing when there is no manager or the
 * definition ID is empty. Sounds started through PlayLoopingSound are kept after finishing and
 * recorded in the instance's list. PauseLoopingSounds and ResumeLoopingSounds stop and replay that
 * list together, and StopLoopingSound releases one sound from it. Looping sounds are tracked only
 * after Awake has assigned the instance.
 */
using UnityEngine;
using System.Collections.Generic;

///-------------------------------------------------------------------------------
/// <summary>
/// Handles custom audio functions within a 2D Mini Game
/// </summary>
public class MiniGameAudio<T> : MonoBehaviour where T : class
{	
	//===========================================================================================================================
	// Variables
	//===========================================================================================================================
	// Member variables
	private List<RuntimeAudioObject> _loopingAudio;
	
	// static members
	private static MiniGameAudio<T> _instance;
	
	//===========================================================================================================================
	// Properties
	//===========================================================================================================================
	
	public static T instance
    {
        // Each closed generic type has its own static _instance. The as-cast returns null unless
        // the live component is also a T, so a subclass declared as X : MiniGameAudio<X> reads
        // back as X.
        get { return _instance as T; }     // cast an instance as a generic
    }	
	
	//===========================================================================================================================
	// Setup
	//===========================================================================================================================

	void Awake()
	{
		// A second Awake only logs an error; the newest component then becomes the instance, with
		// a fresh empty looping list.
		if ( _instance != null )
			Dbg.LogError( "Multiple Instances of ScoopedAudio!" );

		_instance = this;
		_loopingAudio = new List<RuntimeAudioObject>();
	}
	
	//===========================================================================================================================
	// Playing Sounds Methods
	//===========================================================================================================================

	///-----------------------------------------------------------------------------
	/// <summary>
	/// Plays a sound through the AudioManager, or returns null if it can't be played
	/// </summary>
	public static RuntimeAudioObject PlaySound( string inDefID,
												Vector3 inPosition = default(Vector3),
												Transform inParent = null,
												float inDelay = 0,
												bool inDestroyWhenFinished = true,
												AudioSource inCustomSource = null,
												AudioClip inCustomClip = null,
												bool cloneAudioSource = true)
	{
		// Rejects a missing AudioManager and null or empty IDs, then forwards every argument
		// unchanged.
		if( AudioManager.instance == null || string.IsNullOrEmpty( inDefID ) ) { return null; }
		
		return AudioManager.instance.PlaySound( inDefID, inPosition, inParent, inDelay, inDestroyWhenFinished, inCustomSource, inCustomClip, cloneAudioSource );
	}
	
	//===========================================================================================================================
	// Looping Sounds
	//===========================================================================================================================

	/// <summary>
	/// Plays a sound that is kept after finishing and tracks it as looping audio
	/// </summary>
	public static RuntimeAudioObject PlayLoopingSound( 	string inDefID,
	                                                    Vector3 inPosition = default(Vector3),
	                                                    Transform inParent = null,
	                                                    float inDelay = 0,
														bool inDestroyWhenFinished = true,
														AudioSource inCustomSource = null,
														AudioClip inCustomClip = null,
														bool cloneAudioSource = true)
	{				
		// Always passes false for destroy-when-finished, whatever inDestroyWhenFinished says, so
		// the sound object is kept after it finishes playing.
		RuntimeAudioObject loopingSource = PlaySound( inDefID, inPosition, inParent, inDelay, false, inCustomSource, inCustomClip, cloneAudioSource );
		// A null result is never added, and a sound started while no instance exists is returned
		// but left untracked.
		if ( _instance != null && loopingSource != null )
			_instance._loopingAudio.Add( loopingSource );
			
		return loopingSource;
	}
	
	/// <summary>
	/// Stops a looping sound, lets it be destroyed and stops tracking it
	/// </summary>
	public static void StopLoopingSound( RuntimeAudioObject inSound )
	{		
		if ( inSound )
		{
			// Restores the destroyWhenFinished flag that PlayLoopingSound turned off, then stops
			// the sound.
			inSound.destroyWhenFinished = true;
			inSound.Stop( false );
			
			// List removal happens only while an instance exists, and Remove does nothing if the
			// sound was never tracked.
			if( _instance )
				_instance._loopingAudio.Remove( inSound );
		}
	}
	
	/// <summary>
	/// Stops all looping audio
	/// </summary>
	public static void PauseLoopingSounds()
	{
		if ( _instance )
		{
			// Stops each tracked sound but keeps it in the list, which lets ResumeLoopingSounds
			// call Play on the same objects later.
			for ( int index = 0; index < _instance._loopingAudio.Count; index++ )
				_instance._loopingAudio[index].Stop(false);
		}
	}
	
	/// <summary>
	/// Resumes all looping sounds to play.
	/// </summary>
	public static void ResumeLoopingSounds()
	{
		if ( _instance )
		{
			for ( int index = 0; index < _instance._loopingAudio.Count; index++ )
				_instance._loopingAudio[index].Play();
		}
	}
	
	//===========================================================================================================================
	// Music Methods
	//===========================================================================================================================

	///-----------------------------------------------------------------------------
	public static RuntimeMusicObject PlayMusic( string inDefID, float? inFadeIn = null, float? inStartTime = null )
	{
		// Same guards as PlaySound; the fade and start time are passed through as given.
		if( AudioManager.instance == null || string.IsNullOrEmpty( inDefID ) ) { return null; }
		
		return AudioManager.instance.PlayMusic( inDefID, inFadeIn, inStartTime );
	}

	///-----------------------------------------------------------------------------
	public static void StopAllMusic()
	{
		if( AudioManager.instance == null ) { return; }
		
		AudioManager.instance.KillAllActiveMusicObjects( true );
	}

	///-----------------------------------------------------------------------------
	public static void PauseMusic( string inDefID, float? inFadeOut = null )
	{
		// PauseMusic and ResumeMusic act on music by definition ID, and each returns silently if
		// the manager or the ID is missing.
		if( AudioManager.instance == null || string.IsNullOrEmpty( inDefID ) ) { return; }
		
		AudioManager.instance.PauseMusicWithDefID( inDefID, inFadeOut );
	}
	
	///-----------------------------------------------------------------------------
	public static void ResumeMusic( string inDefID, float? inFadeIn = null )
	{
		if( AudioManager.instance == null || string.IsNullOrEmpty( inDefID ) ) { return; }
		
		AudioManager.instance.ResumeMusicWithDefID( inDefID, inFadeIn );
	}
	
	///-----------------------------------------------------------------------------
	public static void CrossFadeMusicTracks( string inPauseDefID, string inResumeDefID, float? inPauseFadeOut = null, float? inResumeFadeIn = null )
	{
		// Pause runs before resume, and each half checks its own ID, so an empty pause ID still
		// resumes the other track, and the reverse.
		PauseMusic( inPauseDefID, inPauseFadeOut );
		ResumeMusic( inResumeDefID, inResumeFadeIn );
	}
}
