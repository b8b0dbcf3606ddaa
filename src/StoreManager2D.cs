/*
 * Builds the list of purchasable items for one 2D store and opens the matching shop window on
 * request. MAwake registers the component with the StoreManager singleton and starts the
 * SetupStore coroutine. That coroutine waits until the level has loaded, then asks the singleton
 * for the store type and accessory ids of storeChartDefID. SetAccessoryInfos turns those ids into
 * item infos in _infos, using one info type per store type, and drops items the store reports as
 * unavailable. OpenStore later hands _infos to the pet window or, for the other types, to UI_Shop
 * once UI_Window_Shop has opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager( "StoreManager" )]
public class StoreManager2D : ManagedBehaviour
{
	#region Properties
	
	// force show all items
	public bool forceShowAll;
	
	public StoreManager.EStoreType storeType
	{
		get { return(_storeType); }
	}

	private StoreManager.EStoreType _storeType;
	private bool _storeSetup = false;
	
	[RootSelector("Store Def", "StoreChart")]
	public string storeChartDefID = "Jamaa_Store_Interior";

	public List<string> accessories
	{
		get { return(_accessories); }
	}

	private List<string> _accessories = new List<string>();


	/// <summary>
	/// Item infos built from _accessories in their order, filled by SetAccessoryInfos and read by
	/// both window paths in OpenStore and StoreOpened.
	/// </summary>
	private List<PurchasedItemInfo> _infos = new List<PurchasedItemInfo>();
	#endregion
	
	#region functions

	public override void MAwake()
	{
		base.MAwake();
		
		SingletonManagerBase<StoreManager>.instance.storeManager2D = this;

		StartCoroutine(SetupStore());
	}

	void ClearInfos()
	{
		_infos.Clear();
	}

	IEnumerator SetupStore()
	{
		_storeSetup = false;
		
		// Polls once per frame until a level exists and reports loaded, because store type and
		// accessory data are read only after that.
		while(LevelBase.instance == null || !LevelBase.instance.loaded)
			yield return null;
			
		forceShowAll = false;

		_storeType = SingletonManagerBase<StoreManager>.instance.GetStoreType( storeChartDefID );
		Dbg.Log( "StoreType: " + _storeType );
		
		_accessories = SingletonManagerBase<StoreManager>.instance.GetAccessories( storeChartDefID, _storeType, forceShowAll );
		
		// Must follow GetAccessories, because SetAccessoryInfos reads _accessories and _storeType.
		SetAccessoryInfos();
		
		_storeSetup = true;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		// The singleton may already be gone during teardown, so the back reference is cleared only
		// when an instance exists.
		if( SingletonManagerBase<StoreManager>.instance != null )
			SingletonManagerBase<StoreManager>.instance.storeManager2D = null;
	}
	
	public void BtnClicked_Open()
	{
		OpenStore();
	}

	/// <summary>
	/// If setup has not finished yet, _infos may still be empty; the pet window then stays closed
	/// and the shop window opens without Setup being called.
	/// </summary>
	void OpenStore()
	{
		Dbg.Log( "Open Store: " + _storeType.ToString() );

		if( _storeType == StoreManager.EStoreType.PET )
		{
			// The pet window gets the first entry as its initial selection, so it opens only
			// when the list has entries.
			if( _infos.Count > 0 )
				UI_Window_PetShop.Open( _infos, storeChartDefID, _infos[0] );	
		}
		else
		{
			WindowManager.OpenWindow("UI_Window_Shop", StoreOpened);				
		}
	}
	
	/// <summary>
	/// Callback passed to WindowManager.OpenWindow; the window argument is not read, and
	/// UI_Shop.instance receives the infos instead.
	/// </summary>
	void StoreOpened( FENSANOR.NGUI.UIWindow inWindow )
	{
		if( _infos.Count > 0 )
		{
			UI_Shop.instance.Setup( _infos, storeChartDefID );
		}
	}

	/// <summary>
	/// For each accessory id, scans the chart ids of the current store type for equal ids. A chart
	/// that lists an id twice yields two infos, and an id missing from the chart yields none. Store
	/// types outside the four branches add nothing, so _infos stays empty for them.
	/// </summary>
	void SetAccessoryInfos()
	{
		ClearInfos();
	
		List<string> denIDs = ChartDataObject<DenDef, DenChartData>.GetDefIDs();
		List<string> denAccIDs = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefIDs();
		
		List<string> accIDs = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefIDs();
		List<string> avatarIDs = ChartDataObject<AvatarDef, AvatarChartData>.GetDefIDs();
		
		for ( int i = 0; i < _accessories.Count; i++ )
		{
			string inDefID = _accessories[i];
			
			// Entries equal to "-1" are skipped without any chart lookup.
			if( inDefID == "-1" )
				continue;
			
			if( _storeType == StoreManager.EStoreType.DENACCESSORY )
			{
				for ( int j = 0; j < denAccIDs.Count; j++ )
				{
					string defID = denAccIDs[j];
					
					if( defID == inDefID )
					{
						DenAccessoryInfo info = new DenAccessoryInfo();
										
						DenAccessoryDef def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID( defID );
						
						// Only the first color set is used, and it must hold at least four
						// entries.
						if( def.colorDefIDs.Count > 0 )
						{
							info.color1DefID = def.colorDefIDs[0][0];
							info.color2DefID = def.colorDefIDs[0][1];
							info.color3DefID = def.colorDefIDs[0][2];
							info.color4DefID = def.colorDefIDs[0][3];
						}
						else
						{
							Dbg.LogError( def.defName + " has no colors!");
						}
						
						info.cost = def.storeCost;
						info.currency = def.storeCurrencyType;
						info.def = def;
					
						if( _infos.Contains( info ) )
						{
							Dbg.LogError( "_infos already contains: " + info.def.defName);
						}
						else
						{
							_infos.Add( info );
						}
					}
				}
			}
			else if( _storeType == StoreManager.EStoreType.AVATARACCESSORY )
			{
				for ( int j = 0; j < accIDs.Count; j++ )
				{
					string defID = accIDs[j];
					
					if( defID == inDefID )
					{
						AvatarAccessoryInfo info = new AvatarAccessoryInfo();
										
						AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID( defID );
						
						// An empty color list is logged as missing colors, like the den accessory
						// branch.
						if( def.colorDefIDs.Count == 0 || def.colorDefIDs[0][0] == null )
						{
							Dbg.LogError( "Missing Color 0 on: " + def.defName);
						}
						else info.color1DefID = def.colorDefIDs[0][0];

						if( def.colorDefIDs.Count == 0 || def.colorDefIDs[0][1] == null )
						{
							Dbg.LogError( "Missing Color 1 on: " + def.defName);
						}
						else info.color2DefID = def.colorDefIDs[0][1];

						if( def.colorDefIDs.Count == 0 || def.colorDefIDs[0][2] == null )
						{
							Dbg.LogError( "Missing Color 2 on: " + def.defName);
						}
						else info.color3DefID = def.colorDefIDs[0][2];

						if( def.colorDefIDs.Count == 0 || def.colorDefIDs[0][3] == null )
						{
							Dbg.LogError( "Missing Color 3 on: " + def.defName);
						}
						else info.color4DefID = def.colorDefIDs[0][3];

						info.cost = def.storeCost;
						info.currency = def.storeCurrencyType;
						info.def = def;
					
						if( _infos.Contains( info ) )
						{
							Dbg.LogError( "_infos already contains: " + info.def.defName);
						}
						else
						{
							_infos.Add( info );
						}
					}
				}
			}
			else if( _storeType == StoreManager.EStoreType.DEN )
			{
				for ( int j = 0; j < denIDs.Count; j++ )
				{
					string defID = denIDs[j];
					
					if( defID == inDefID )
					{
						DenRoomItemInfo info = new DenRoomItemInfo();
										
						DenDef def = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID( defID );
						
						info.cost = def.storeCost;
						info.currency = def.storeCurrencyType;
						info.def = def;
					
						if( _infos.Contains( info ) )
						{
							Dbg.LogError( "_infos already contains: " + info.def.defName);
						}
						else
						{
							_infos.Add( info );
						}
					}
				}
			}
			else if( _storeType == StoreManager.EStoreType.PET )
			{
				for ( int j = 0; j < avatarIDs.Count; j++ )
				{
					string defID = avatarIDs[j];
					
					if( defID == inDefID )
					{
						// Pet infos start from AvatarInfo.CreateDefault for the id, then get cost,
						// currency and def like the other branches.
						AvatarInfo info = AvatarInfo.CreateDefault( defID );
										
						AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID( defID );
						
						info.cost = def.storeCost;
						info.currency = def.storeCurrencyType;
						info.def = def;
					
						if( _infos.Contains( info ) )
						{
							Dbg.LogError( "_infos already contains: " + info.def.defName);
						}
						else
						{
							_infos.Add( info );
						}
					}
				}
			}
		}
		
		// SetupStore sets forceShowAll to false before calling this method, so on that path every
		// info is checked with StoreManager.AvailableInStore.
		if(!forceShowAll)
		{
			//now double check that they are available
			for ( int i = 0; i < _infos.Count; i++ )
			{
				PurchasedItemInfo itemInfo = _infos[i];
				bool available = StoreManager.AvailableInStore((PurchasableDef)itemInfo.def);
				
				if( !available )
				{
					Dbg.Log( "Removed : " + itemInfo.def.defName + " from store - NOT AVAILABLE");
					_infos.Remove(itemInfo);
					// Stepping back after Remove stops the next item from being skipped. With [A,
					// B, C] and B unavailable at i = 1, i drops to 0, the loop raises it to 1, and
					// C is checked next.
					i--;
				}
			}
		}
	}

	#endregion
}
