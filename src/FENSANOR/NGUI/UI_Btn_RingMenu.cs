/*
 * A button in a UIObjectWheel ring. Setup gives it its wheel, its slot index and a bundle ID, and
 * names the object after that ID. On each enable it loads an icon texture from the bundle while a
 * loading group is shown. A click reports its index back to the wheel.
 */
using UnityEngine;
using System.Collections;

namespace FENSANOR.NGUI {
	[ManagedBehaviourManager("WindowManager")]
	public class UI_Btn_RingMenu : ManagedBehaviour
	{
		private UIObjectWheel _objectWheel;
		
		public UITexture	iconRef;
		public GameObject   groupLoading;
		
		private string _bundleID;
		private int _index = 0;
		
		public void Setup(UIObjectWheel inObjectWheel, string inBundleID, int inIndex)
		{
			_objectWheel = inObjectWheel;
			_index = inIndex;
			_bundleID = inBundleID;
			gameObject.name = _bundleID;
		}
		
		public override void MOnEnable()
		{
			base.MOnEnable ();
			
			// The load runs on the shared GCR coroutine host and reads whatever _bundleID holds at
			// enable time, so Setup needs to run before the button is enabled.
			GCR.instance.StartCoroutine(SetTexture());
		}
		
		public void BtnClicked()
		{
			_objectWheel.BtnClicked(_index);
		}
		
		private IEnumerator SetTexture()
		{
			Loading(true);
			
			Texture2D iconStore = null;
			
			yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture2D>(_bundleID, delegate(Texture2D loadedAsset) {
				iconStore = loadedAsset;
			}));
			
			// If the load fails, the old texture stays in place, and the loading group is still
			// hidden afterwards.
			if(iconStore != null && iconRef != null)
			{
				iconRef.mainTexture = iconStore;
				iconRef.MakePixelPerfect();
			}
			
			Loading(false);
		}
		
		private void Loading(bool inLoading)
		{
			SharedUtils.SetActiveUI(groupLoading, inLoading);
		}
	}
}
