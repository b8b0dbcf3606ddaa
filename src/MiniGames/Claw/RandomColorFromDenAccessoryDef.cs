/*
 * Recolors this object at Start with a random color from the den accessory definition named by
 * denDefId, splitting materials first; nothing changes if no definition is found.
 */
using UnityEngine;
using MiniGames.Claw;

namespace MiniGames.Claw
{
public class RandomColorFromDenAccessoryDef : MonoBehaviour {
	[RootSelectorAttribute( "Den Item", "DenAccessoryChartData", false, false )]
	public string denDefId;
	
	private void Start () 
	{
		TransExtensions.SplitAllMaterials( transform );
		
		DenAccessoryDef denAccDef = DenAccessoryChartData.GetDefWithDefID(denDefId, true);
		if (denAccDef != null)
		{
			int colorId = UnityEngine.Random.Range(0, denAccDef.colors.Count);
			int matId;
			
			SharedUtils.ChangeColor(this.gameObject, denAccDef, colorId, out matId, true);
		}
	}
}
}
