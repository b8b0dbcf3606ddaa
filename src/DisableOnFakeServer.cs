/*
 * In fake server mode, sets its object active to !isDisabled, then makes any parent UIGrid
 * reposition.
 */
using UnityEngine;


public class DisableOnFakeServer : MonoBehaviour 
{
	public bool isDisabled = true;
	
	void Start () 
	{
		if(NetworkManager.IsFakeServerMode)
		{
			SharedUtils.SetActiveUI(this.gameObject, !isDisabled);
		}
		
		// repost grid
		UIGrid g = this.GetComponentInParent<UIGrid>();
		if(g != null)
		{
			g.repositionNow = true;
		}
	}
}
