/*
 * Spawns one copy of a prefab under a chosen parent when enabled, resetting its transform and
 * matching the parent's layer. It destroys the copy when disabled, so each later enable creates a
 * fresh one.
 */
using UnityEngine;

public class UI_InstancePrefab : ManagedBehaviour {
	public GameObject prefab;
	public Transform parent;

	GameObject _spawnedObject;
	
	public override void MOnEnable(){
		base.MOnEnable();

		if (_spawnedObject == null) {
			_spawnedObject 					= SharedUtils.Instance(prefab) as GameObject;
			_spawnedObject.transform.parent = parent;

			_spawnedObject.transform.localPosition 	= SharedUtils.Zero;
			_spawnedObject.transform.localScale 	= SharedUtils.One;
			_spawnedObject.transform.localRotation	= SharedUtils.Identity;
		
			SharedUtils.SetActiveUI(_spawnedObject, true);

			// set layer for proper visibility
			_spawnedObject.transform.SetLayer(parent.gameObject.layer);
		}
	}

	public override void MOnDisable(){
		base.MOnDisable();
		Destroy(_spawnedObject);
	}
}
