/*
 * Runs the den scene: it shows den upgrade tiers by toggling object groups, switches between play
 * and a customizing mode, and retextures and tints walls and floors. MStart picks a target tier
 * and subscribes to den-change messages, which Deinit removes. MUpdate applies the target tier
 * whenever it differs from the shown one, then refreshes the upgradeable flag. CustomizeDen swaps
 * collider sets, touch layer mode and camera mode together, and on leaving pushes den item state
 * through DenItemManager.
 */
using UnityEngine;

public class DenManager : SingletonManagerBase<DenManager> 
{
	[System.Serializable]
	public class CustomTab
	{
		public Texture tabTexture;
		public string sortTag;
		public DenAccessoryDef.EItemType itemType;
	}

	[System.Serializable]
	public class TierDen
	{
		public GameObject[] turnOff;
		public GameObject[] turnOn;
	}
	
	private bool				_customizing;
	
	public CustomTab			customTab;
	public GameObject			Den = null;
	public TierDen[]			tiers;
	public bool					defaultMaxTier = true;
	
	/// <summary>
	/// -1 means no tier has been applied yet, so loaded stays false until the first MUpdate applies
	/// one.
	/// </summary>
	private int					_currentTier = -1;
	private int					_desiredTier;
	
	public GameObject[]			DenWallsTinted;
	public GameObject[] 		DenWalls;
	public GameObject[]			DenFloorsTinted;
	public GameObject[] 		DenFloors;
	
	public GameObject			gamePlayCameraColliders = null;
	public GameObject			customizeCameraColliders = null;
	private bool				_upgradeable = false;
	public static float				timeBeforeDrag = 0.0f;
	
	public	 bool		Customizing				{ get { return _customizing; } }
	public   bool		upgradeable				{ get { return _upgradeable; } }
	public   bool		loaded					{ get { return _currentTier >= 0; } }
	/// <summary>
	/// True in fake-server mode, or when the shown den's user name matches the logged-in user's.
	/// </summary>
	public static bool	MyDen					{ get { return (NetworkManager.IsFakeServerMode) || (SingletonManagerBase<LevelManager>.instance.DenUserName == UserInfo.Me.UserName); } }
	
	public override void MStart()
	{
		base.MStart();
		
		if( defaultMaxTier == true)
		{
			// One past the last index; MUpdate clamps it, so with three tiers the value 3 becomes
			// 2 and the top tier is shown.
			_desiredTier = tiers.Length;
		}
		
		SubscribeEvents();
		
		SharedUtils.SetActive(customizeCameraColliders, false);
	}
	
	private void SubscribeEvents()
	{
		MessageDispatcher.AddListener( "Network.OnDenChanged", OnDenChanged );	
	}
	
	private void UnsubscribeEvents()
	{
		MessageDispatcher.RemoveListener( "Network.OnDenChanged", OnDenChanged );	
	}
	
	private void OnDenChanged( IMessage inMsg )
	{
		Dbg.Log("OnDenChanged");
	}
	
	public override void Deinit()
	{
		base.Deinit();
		UnsubscribeEvents();
	}
	
	public void Upgrade()
	{
		_desiredTier++;
		// Never passes the last tier: with three tiers, calling this at tier 2 gives 3, clamped
		// back to 2.
		_desiredTier = Mathf.Clamp(_desiredTier, 0, tiers.Length -1);
	}
	
	public override void MUpdate()
	{
		base.MUpdate();

		if( _currentTier != _desiredTier )
		{
			// Clamped here as well because MStart can set a value one past the end.
			_desiredTier = Mathf.Clamp(_desiredTier, 0, tiers.Length -1);
			
			if( tiers.Length > 0 )
			{
				for( int i = 0; i < tiers[_desiredTier].turnOff.Length; i++ )
				{
					SharedUtils.SetActive(tiers[_desiredTier].turnOff[i], false);
				}
				
				for( int i = 0; i < tiers[_desiredTier].turnOn.Length; i++ )
				{
					SharedUtils.SetActive(tiers[_desiredTier].turnOn[i], true);
				}
			}
			
			// Recording the applied tier stops the toggling from repeating on later frames.
			_currentTier = _desiredTier;
		}
		
		// E.g. with three tiers: true at tier 0 or 1, false at tier 2.
		_upgradeable = ( tiers.Length > 0 && _currentTier < tiers.Length -1 );
    }
	
	public void CustomizeDen( bool inEnabled )
	{
		_customizing = inEnabled;
		
		SharedUtils.SetActive(gamePlayCameraColliders, !_customizing);
		SharedUtils.SetActive(customizeCameraColliders, _customizing);
		
		// Any selected touchable is cleared on both entering and leaving.
		SingletonManagerBase<TouchManager>.instance.SelectTouchable(null);
		
		// If TouchManager is missing the method returns here, so the camera is not switched and
		// the den item state is not sent.
		if( inEnabled == false )
		{
			if(!TouchManager.instance || TouchManager.instance == null)
			{
				Dbg.LogError("TouchManager.instance");
				return;
			}
			
			SingletonManagerBase<TouchManager>.instance.SetActiveTouchableLayerModeWithName( "Default" );
			SetCameraMode( PlayerCameraMode.TargetLocalPlayer );
		}
		else
		{
			if(!TouchManager.instance || TouchManager.instance == null)
			{
				Dbg.LogError("TouchManager.instance");
				return;
			}
			
			SingletonManagerBase<TouchManager>.instance.SetActiveTouchableLayerModeWithName( "DenEdit" );
			SetCameraMode( PlayerCameraMode.PanZoom );
		}
		
		if( _customizing == false )
		{
			if(!DenItemManager.instance || DenItemManager.instance == null)
			{
				Dbg.LogError("DenItemManager.instance");
				return;
			}
			
			// Runs only when leaving customize mode, after the touch and camera modes are
			// restored.
			SingletonManagerBase<DenItemManager>.instance.ResetDenItem();
			SingletonManagerBase<DenItemManager>.instance.SendDenStateChange();
		}
	}

	public void ChangeWallpaper(Texture inTexture, DenAccessoryInfo inDenAccInfo)
	{
		for(int index = 0; index < DenWalls.Length; index++)
		{
			Renderer renderer = DenWalls[index].GetComponent<Renderer>();
			if(renderer == null)
			{
				Dbg.LogError("DenWalls " + index + " does not have a Renderer");
				continue;
			}
			
			// Renderer.materials gives this renderer its own material instances, so every material
			// slot is retextured without touching the shared asset.
			for( int i=0; i < renderer.materials.Length; i++ )
			{
				renderer.materials[i].mainTexture = inTexture;
			}
		}
		
		ChangeWallpaperTint(inDenAccInfo);
	}
	
	private void ChangeWallpaperTint(DenAccessoryInfo inDenAccInfo)
	{
		for(int index = 0; index < DenWallsTinted.Length; index++)
		{
			// With null info the tinted walls keep their color; otherwise each gets the first
			// color ID of the def's first color set.
			if(inDenAccInfo != null)
			{
				DenAccessoryDef def = (DenAccessoryDef)inDenAccInfo.def;
				SharedUtils.ChangeColor(DenWallsTinted[index],def.colorDefIDs[0][0]);
			}
		}
	}

	public void ChangeFlooring(Texture inTexture, DenAccessoryInfo inDenAccInfo)
	{
		for(int index = 0; index < DenFloors.Length; index++)
		{			
			Renderer renderer = DenFloors[index].GetComponent<Renderer>();
			if(renderer == null)
			{
				Dbg.LogError("DenFloors " + index + " does not have a Renderer");
				continue;
			}
			
			for( int i=0; i < renderer.materials.Length; i++ )
			{
				renderer.materials[i].mainTexture = inTexture;
			}
		}
		
		ChangeFlooringTint(inDenAccInfo);
	}
	
	private void ChangeFlooringTint(DenAccessoryInfo inDenAccInfo)
	{
		for(int index = 0; index < DenFloorsTinted.Length; index++)
		{
			// Same rule as the wall tint: null info skips tinting, else the first color ID of the
			// first color set is applied.
			if(inDenAccInfo != null)
			{
				DenAccessoryDef def = (DenAccessoryDef)inDenAccInfo.def;
				SharedUtils.ChangeColor(DenFloorsTinted[index],def.colorDefIDs[0][0]);
			}
		}
	}
	
	public void SetCameraMode(PlayerCameraMode inCameraMode)
	{
		if(!PlayerCamera.instance || PlayerCamera.instance == null)
		{
			Dbg.LogError("SetCameraMode");
			return;
		}
		PlayerCamera.instance.Mode = inCameraMode;
	}
}
