/*
 * On phones only, sets the object to a uniform scale once at start.
 */
using UnityEngine;

public class UI_ScaleIfMobile : ManagedBehaviour 
{
	public float scale;

	#region Monobehaviour
	public override void MStart()
	{
		base.MStart();

		if(SingletonManagerBase<PlatformManager>.instance.IsPhone())
		{
			Vector3 newScale = new Vector3(scale, scale, scale);

			// Writes and logs only when the scale differs; a scale of 1.2 becomes (1.2, 1.2, 1.2).
			if(gameObject.transform.localScale != newScale)
			{
				Dbg.Log("Changed Scale of " + gameObject.name + " from: " + gameObject.transform.localScale + " to " + newScale);
				gameObject.transform.localScale = newScale;
			}
		}
	}
	#endregion
}
