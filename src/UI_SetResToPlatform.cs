/*
 * Sets this object's UIRoot manual height to SharedUtils.GetRootResolution, if a UIRoot exists.
 */
using UnityEngine;

public class UI_SetResToPlatform : ManagedBehaviour
{
	public override void MAwake()
	{
		UIRoot root = GetComponent<UIRoot>();
		if( root != null )
		{
			root.manualHeight = SharedUtils.GetRootResolution();
		}
	}
}
