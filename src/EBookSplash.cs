using System.Collections;
using UnityEngine;

/// <summary>
/// Registers this eBook spawn point with the HUD once the HUD is ready and the den is not being customized.
/// </summary>
[ManagedBehaviourManager( "WindowManager" )]
public class EBookSplash : ManagedBehaviour
{
	//===========================================================================================================================
	// GameObject
	//===========================================================================================================================
	
	public Transform returnSpawnPoint;
	
	//===========================================================================================================================
	// Startup
	//===========================================================================================================================
	
	public override void MStart()
	{
		base.MStart();
		// Run on another object's coroutine host, so the wait continues even if this object is
		// deactivated.
		GCR.instance.StartCoroutine( RegisterWithHUD() );
	}
	
	//===========================================================================================================================
	// Debugging
	//===========================================================================================================================
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere( gameObject.transform.position, 0.5f );
	}
	
	//===========================================================================================================================
	// Helper Functions
	//===========================================================================================================================
	
	private IEnumerator RegisterWithHUD()
	{
		// Wait until we are not customizing
		while( DenManager.instance != null && DenManager.instance.Customizing )
		{
			yield return null;
		}

		// Wait until the HUD is ready
		while( UI_HUD.instance == null )
		{
			yield return null;
		}

		UI_HUD.instance.ExternalEBook( this );
	}
}
