using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///-------------------------------------------------------------------------------
/// <summary>
/// GameObjectPoolManager
/// 
/// This class will allow you to create pools of objects that can be spawned and despawned when you need them for gameplay
/// 
/// You will need to create the pools yourself, and you'll need to give them a reference to the object you want to pool
/// 
/// This class will use the name of the reference object you passed in to create the pool as the Key for the pool's data
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{
	//===========================================================================================================================
	// Types
	//===========================================================================================================================
	
	[System.Serializable]
	public class ObjectPool
	{
		public GameObject				prefab;
		public int						poolSize;
		public bool						reparentToPoolManager = true;
		
		// Internal data
		public Queue<GameObject>		unused;
		public List<GameObject>			all;
	}
	
	//===========================================================================================================================
	// Members
	//===========================================================================================================================
	
	public ObjectPool[] 				objectsToPool;
	
	public bool							allowPoolsToGrow = true;
	
	private Dictionary<string, ObjectPool> objectPools;
	
	//===========================================================================================================================
	// Methods:
	//===========================================================================================================================
	
	///-----------------------------------------------------------------------------
	/// <summary>
	/// initialize the object manager
	/// </summary>
	void Start()
	{
		// Create any pools we've configured
		InitializePools();
	}
	
	///-----------------------------------------------------------------------------
	/// <summary>
	/// called from start method to create a pool for each entry in objectsToPool
	/// </summary>
	public void InitializePools()
	{
		for( int i = 0; i < objectsToPool.Length; ++i )
		{
			CreatePool( objectsToPool[i].prefab, objectsToPool[i].poolSize, objectsToPool[i].reparentToPoolManager );
		}
	}

	/// <summary>
	/// Create a object pool using an object template
	/// </summary>
	/// <param name="inPrefab">reference object used as the template when spawning new instances of the object</param>
	/// <param name="inPoolSizse"> How many objects that are capable of being spawned at any given time</param>
	/// <param name="inReparentToPoolManager">Whether or not to parent spawned objects to the Pool Manager object when they're despawned.</param>
	public void CreatePool( GameObject inPrefab, int inPoolSizse, bool inReparentToPoolManager )
	{
		if( objectPools == null )
		{
			objectPools = new Dictionary<string, ObjectPool>();
		}

		// Pools are keyed by prefab name, and spawned copies take that name so Despawn can find
		// their pool.
		string poolName = inPrefab.name;
		// A second pool for a prefab with the same name is rejected and the existing pool is kept.
		if( objectPools.ContainsKey( poolName ) )
		{
			Dbg.LogError( "A Pool with name ("+ poolName + ") already exists! Pool creation failed!" );
			return;
		}

		ObjectPool pool = new ObjectPool();
		pool.prefab = inPrefab;
		pool.reparentToPoolManager = inReparentToPoolManager;

		// Create object list and add them to the inactive queue to be ready to spawn
		pool.unused = new Queue<GameObject>();
		pool.all = new List<GameObject>();

		// Create expected objects to be spawned later
		for( int i = 0; i < inPoolSizse; ++i )
		{
			GameObject spawn = InstantiateForPool( inPrefab, pool );
			pool.unused.Enqueue( spawn );
		}

		// Add the Object Pool to our lookup
		objectPools.Add( poolName, pool );
	}
	
	/// <summary>
	/// Check to see if a GameObject Pool exists using the GameObject as an input
	/// </summary>
	public bool HasPool( GameObject inPrefab )
	{
		return HasPool( inPrefab.name );
	}
	
	/// <summary>
	/// Check to see if a GameObject Pool exists using the name string as an input
	/// </summary>
	public bool HasPool( string name )
	{
		if( objectPools != null && objectPools.ContainsKey( name ) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Destroy the Object Pool created from this prefab.
	/// </summary>
	public void RemovePool( GameObject inPrefab )
	{
		RemovePool( inPrefab.name );
	}

	/// <summary>
	/// Destroy the Object Pool with this name.
	/// </summary>
	public void RemovePool( string inPoolName )
	{
		ObjectPool pool;
		// Calls on the dictionary, so this fails if no pool has ever been created.
		if( objectPools.TryGetValue( inPoolName, out pool ) )
		{ 
			foreach( GameObject go in pool.all )
			{
				//only need to destroy it since it's already in pool.all
				Destroy( go );
			}
			
			pool.all.Clear();
			pool.unused .Clear();
			
			objectPools.Remove( inPoolName );
		}
		else
		{
			Dbg.Log( "Trying to remove a pool that doesn't exist (" + inPoolName.ToString() + ")" );
		}
	}
	
	public void RemoveAllPools()
	{
		if( objectPools == null )
			return;
		
		foreach( ObjectPool pool in objectPools.Values )
		{
			foreach( GameObject go in pool.all )
			{
				Destroy( go );
			}
			
			pool.all.Clear();
			pool.unused.Clear();
		}
		
		objectPools.Clear();
	}
	
	/// <summary>
	/// Despawn any currently active objects in the pool and add the inactive objects back into the unused queue of the pool
	/// </summary>
	/// <param name="inPoolPrefab">A reference to the prefab that was used to creat the pool</param>
	public void ResetPool( GameObject inPoolPrefab )
	{
		ResetPool( inPoolPrefab.name );
	}

	/// <summary>
	/// Despawn any currently active objects in the pool and add the inactive objects back into the unused queue of the pool
	/// </summary>
	/// <param name="inPoolName">A reference to the prefab's instance name that was used to creat the pool</param>
	public void ResetPool( string inPoolName )
	{
		ObjectPool pool;
		
		if( objectPools.TryGetValue( inPoolName, out pool  ) )
		{
			// Remove all destroyed objects from our queue of spawnable objects
			pool.unused .Clear();
			
			// Despawn all objects
			foreach( GameObject go in pool.all )
			{
				if( pool.reparentToPoolManager )
				{
					go.transform.parent = transform;
				}
				SetObjectActive( go, false, pool );

				pool.unused.Enqueue( go );
			}
		}
		else
		{
			Dbg.Log( "Trying to reset a pool that doesn't exist (" + inPoolName.ToString() + ")" );
		}
	}

	public void ResetAllPools()
	{
		// ResetPool only changes the pools' contents, not the dictionary, so enumerating the keys
		// here stays valid.
		foreach( string key in objectPools.Keys )
		{
			ResetPool( key );
		}
	}
	
	private GameObject InstantiateForPool( GameObject inPrefab, ObjectPool pool )
	{
		GameObject go = (GameObject)Object.Instantiate( inPrefab );
		// Drops the "(Clone)" suffix so the instance name matches its pool key.
		go.name = inPrefab.name;
		go.transform.parent = transform;
		SetObjectActive( go, false, pool );
		pool.all.Add( go );
		return go;
	}

	/// <summary>
	/// Spawns an object from the pool created for inPrefab
	/// </summary>
	/// <returns>
	/// The spawned GameObject, or <c>null</c> if none could be spawned.
	/// </returns>
	/// <param name="inPrefab">The prefab whose pool you want to spawn from.</param>
	public GameObject Spawn( GameObject inPrefab, Vector3 inPosition, Quaternion inRotation )
	{
		if (inPrefab == null)
			return null;
		
		return Spawn( inPrefab.name, inPosition, inRotation );
	}
	
	public GameObject Spawn( string inObjectPoolName, Vector3 inPosition, Quaternion inRotation )
	{
		GameObject spawnedObject = null;
		ObjectPool pool;

		if( objectPools.TryGetValue( inObjectPoolName, out pool )  )
		{
			// Unused objects are handed out first, and the pool grows by one only when
			// allowPoolsToGrow is set.
			if( pool.unused.Count > 0 )
			{
				spawnedObject = pool.unused.Dequeue();
			}
			else if( allowPoolsToGrow )
			{
				spawnedObject = InstantiateForPool( pool.prefab, pool );
				Dbg.Log( "The pool for " + inObjectPoolName + "is empty! Expanding pool size by 1." );
			}
			else
			{
				Dbg.Log( "The pool for " + inObjectPoolName + " is empty! No object spawned." );
			}

			if( spawnedObject != null )
			{
				spawnedObject.transform.position = inPosition;
				spawnedObject.transform.rotation = inRotation;
				SetObjectActive( spawnedObject, true, pool );
			}
		}
		else
		{
			// Objects are returned in the order they were despawned, first in, first out.
			Dbg.LogError( "Trying to spawn " + inObjectPoolName + "which isn't part of the Object Pool! Must call CreateTilePool() First!" );
			
			return null;
		}

		return spawnedObject;
	}
	
	public void Despawn( GameObject inPooledObject )
	{
		if( inPooledObject != null )
		{
			// The pool is found by the object's name, so renaming a spawned object breaks its
			// return.
			Despawn( inPooledObject.name, inPooledObject );
		}
	}
	
	/// <summary>
	/// Returns an instance of inPooledObject to the object pool.  If the pool
	/// associated with inPooledObject doesn't already exist, Destroy() will be called
	/// on inPooledObject.
	/// </summary>
	public void Despawn( string inPoolName, GameObject inPooledObject )
	{	
		ObjectPool pool;
		if( objectPools.TryGetValue( inPoolName, out pool ) )
		{			
			if( pool.reparentToPoolManager )
			{
				inPooledObject.transform.parent = transform;
			}
		
			// Deactivate the object
			SetObjectActive( inPooledObject, false, pool );

			// Ensure the object isn't already in the queue
			if( !pool.unused.Contains( inPooledObject ) )
			{
				// return it to the pool
				pool.unused.Enqueue( inPooledObject );
			}
		}
		else
		{
			Dbg.LogError( "Trying to despawn object " + inPoolName + ", that isn't part of the Object Pool! Destroying instead." );
			
			// Just destroy this object because we don't have a pool for it
			Destroy( inPooledObject );
			return;
		}
		
		return;
	}

	private void SetObjectActive( GameObject inObject, bool inActive, ObjectPool inPool )
	{
		SharedUtils.SetActive( inObject, inActive );
	}
}
