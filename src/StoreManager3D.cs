/*
 * Fills the preplaced item slots of a 3D store with one purchasable item each and asks the
 * StoreManager singleton to spawn them. MStart starts SetupStore, which waits for the level to
 * load and fetches the store type and accessory ids of storeChartDefID. It then registers the
 * component with the singleton and walks storeAccessoryInfo, one spawn per frame.
 * SpawnStoreAccessory takes the next id from _accessories through the shared _accessoryIndex and
 * builds an info with the GetInfo overload for the store type. It starts External_SpawnStoreItem
 * only when the item is available.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager( "StoreManager" )]
public class StoreManager3D : ManagedBehaviour
{
	#region Properties
	
	public StoreManager.EStoreType storeType
	{
		get { return(_storeType); }
	}

	private StoreManager.EStoreType _storeType;
	
	[RootSelector("Store Def", "StoreChart")]
	public string storeChartDefID = "Jamaa_Store_Interior";

	public List<string> accessories
	{
		get { return(_accessories); }
	}

	private List<string> _accessories = new List<string>();


	/// <summary>
	/// Slots set up on the component; SpawnStoreAccessory assigns the info field of each filled
	/// slot in place.
	/// </summary>
	public List<StoreManager.StoreAccessoryInfo> storeAccessoryInfo = new List<StoreManager.StoreAccessoryInfo>();

	#endregion
	
	#region functions

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		SingletonManagerBase<StoreManager>.instance.storeManager3D = null;
	}

	IEnumerator SetupStore()
	{
		while(LevelBase.instance == null || !LevelBase.instance.loaded)
			yield return null;
			
		_storeType = SingletonManagerBase<StoreManager>.instance.GetStoreType( storeChartDefID );
		_accessories = SingletonManagerBase<StoreManager>.instance.GetAccessories( storeChartDefID, _storeType, false );
				
		SingletonManagerBase<StoreManager>.instance.storeManager3D = this;

		int storeAccCount = 0;
	
		// A slot advances only when it is filled or null, so a failed spawn retries the same slot
		// with the next id. With three slots and ids [a, -1, b, c], slot 0 takes a, and slot 1
		// fails on -1 and then takes b. Slot 2 takes c, and both counters reach their ends.
		while(storeAccCount < storeAccessoryInfo.Count)
		{
			StoreManager.StoreAccessoryInfo storeInfo = (StoreManager.StoreAccessoryInfo)storeAccessoryInfo[storeAccCount];
			
			// A null slot, or one with no accessory, is logged and skipped without consuming an
			// id.
			if(storeInfo == null || storeInfo.accessory == null)
			{
				Dbg.LogError( "Store Accessory " + storeAccCount + " is missing! Link it up in " + gameObject.name);
				storeAccCount++;
			}
			else
			{
				if( SpawnStoreAccessory( storeInfo ) )
				{
					storeAccCount++;
				}
				
				// Stops as soon as either ids or slots run out, so leftover slots stay empty and
				// leftover ids are never spawned.
				if( _accessoryIndex >= _accessories.Count || storeAccCount >= storeAccessoryInfo.Count )
				{
					Dbg.Log( "StoreCount: " + storeAccCount + "/" + storeAccessoryInfo.Count );
					Dbg.Log( "AccCount: " + _accessoryIndex + "/" + _accessories.Count );
					yield break;
				}
				
				// Waits a frame between spawns, so at most one item is placed per frame.
				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// Position in _accessories; every SpawnStoreAccessory call advances it, whether or not an item
	/// is placed.
	/// </summary>
	int _accessoryIndex = 0;
	/// <summary>
	/// Returns true only when an available def was found and its spawn coroutine started. An index
	/// past the end and a "-1" id both end in the "-1" logging path, and a store type outside the
	/// four branches also returns false.
	/// </summary>
	bool SpawnStoreAccessory( StoreManager.StoreAccessoryInfo inStoreInfo )
	{
		StoreManager.StoreAccessoryInfo newinfo = null;
		string defID = "-1";
		
		if( _accessoryIndex < _accessories.Count )
		{
			defID = _accessories[_accessoryIndex];
		}
		else
		{
			Dbg.LogError( "_accessoryIndex (" + _accessoryIndex + ") is greater than _accessories.Count (" + _accessories.Count + ") ------ DON'T SPAWN!");
		}
		
		if( defID == "-1" )
		{
			Dbg.LogError( " defID is -1 for index: " + _accessoryIndex);
		}
		else
		{
			if( _storeType == StoreManager.EStoreType.DENACCESSORY )
			{
				DenAccessoryDef accDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID( defID );
				
				if( !StoreManager.AvailableInStore( accDef ) )
				{
					Dbg.Log( "Removed : " + accDef.defName + " from store - NOTAVAILABLE");
				}
				else
				{
					newinfo = inStoreInfo;
					newinfo.info = GetInfo( accDef );
				}
			}
			else if( _storeType == StoreManager.EStoreType.AVATARACCESSORY )
			{
				AvatarAccessoryDef accDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID( defID );
				
				if( !StoreManager.AvailableInStore(accDef ) )
				{
					Dbg.Log( "Removed : " + accDef.defName + " from store - NOTAVAILABLE");
				}
				else
				{
					newinfo = inStoreInfo;
					newinfo.info = GetInfo( accDef );
				}
			}
			else if( _storeType == StoreManager.EStoreType.DEN )
			{
				DenDef dDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID( defID );
				
				if( !StoreManager.AvailableInStore( dDef ) )
				{
					Dbg.Log( "Removed : " + dDef.defName + " from store - NOTAVAILABLE");
				}
				else
				{
					newinfo = inStoreInfo;
					newinfo.info = GetInfo( dDef );
				}
			}
			else if( _storeType == StoreManager.EStoreType.PET )
			{
				AvatarDef aDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID( defID );

				if( !StoreManager.AvailableInStore( aDef ) )
				{
					Dbg.Log( "Removed : " + aDef.defName + " from store - NOTAVAILABLE");
				}
				else
				{
					newinfo = inStoreInfo;
					newinfo.info = GetInfo( aDef );
				}
			}
			
			if( newinfo != null )
			{
				 // The spawn runs as a coroutine on this component, so it keeps running after this
				 // method returns.
				 StartCoroutine(SingletonManagerBase<StoreManager>.instance.External_SpawnStoreItem( storeChartDefID, newinfo ));
			}
		}
		_accessoryIndex++;

		return( newinfo != null );
	}
	
	PetInfo GetInfo( AvatarDef inDef )
	{
		PetInfo aInfo = PetInfo.CreateDefault(inDef);
		
		return( aInfo );
	}
	
	/// <summary>
	/// Takes the first color set; a def with no colors is logged and keeps no colors.
	/// </summary>
	AvatarAccessoryInfo GetInfo( AvatarAccessoryDef inDef )
	{
		AvatarAccessoryInfo info = new AvatarAccessoryInfo();
		info.def = inDef;
		// When colors are present, the first color set must hold at least four entries.
		if( inDef.colorDefIDs.Count > 0 )
		{
			info.color1DefID = inDef.colorDefIDs[0][0];
			info.color2DefID = inDef.colorDefIDs[0][1];
			info.color3DefID = inDef.colorDefIDs[0][2];
			info.color4DefID = inDef.colorDefIDs[0][3];
		}
		else
		{
			Dbg.LogError( inDef.defName + " has no colors!");
		}
		info.currency = inDef.storeCurrencyType;
		info.cost = inDef.storeCost;
		
		return( info );
	}
	
	DenAccessoryInfo GetInfo( DenAccessoryDef inDef )
	{
		DenAccessoryInfo info = new DenAccessoryInfo();
		info.def = inDef;
		if( inDef.colorDefIDs.Count > 0 )
		{
			info.color1DefID = inDef.colorDefIDs[0][0];
			info.color2DefID = inDef.colorDefIDs[0][1];
			info.color3DefID = inDef.colorDefIDs[0][2];
			info.color4DefID = inDef.colorDefIDs[0][3];
		}
		else
		{
			Dbg.LogError( inDef.defName + " has no colors!");
		}
		info.currency = inDef.storeCurrencyType;
		info.cost = inDef.storeCost;
		
		return( info );
	}
	
	DenRoomItemInfo GetInfo( DenDef inDef )
	{
		DenRoomItemInfo info = new DenRoomItemInfo();
		info.def = inDef;
		info.currency = inDef.storeCurrencyType;
		info.cost = inDef.storeCost;
		
		return( info );
	}
		
	public override void MStart ()
	{
		base.MStart ();
		// Setup starts here rather than in an awake step, and registration with the singleton
		// happens only later, inside SetupStore.
		StartCoroutine(SetupStore());
	}

	#endregion


}
