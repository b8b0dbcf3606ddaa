/*
 * Shows one variant of a cup by hiding every color object of every cup type and activating only
 * the chosen one, then records that choice in cupType and cupColorIndex. CycleCupColor steps the
 * color forward and redraws through UpdateCupGraphics, and GetCurrentCupMaterial reads the
 * material from the first renderer under the shown object.
 */
using UnityEngine;
using MiniGames.HotCocoaMachine;

public class HCMCup : MonoBehaviour
{
	public int cupType;
	public int cupColorIndex;
	
	[System.Serializable]
	public class Cup
	{
		public GameObject[] cupColors;
	}		
	
	public Cup[] cups;
	
	public void UpdateCupGraphics()
	{
		ChangeCup(cupType, cupColorIndex);
	}
	
	public void ChangeCup(int inCupType, int inColorIndex)
	{
		if (cups == null || cups.Length <= 0 || inCupType >= cups.Length)
			return;
		
		GameObject[] cupColors = cups[inCupType].cupColors;
		if (cupColors == null || cupColors.Length <= 0 || inColorIndex >= cupColors.Length)
			return;
		
		// Hiding every type, not just the new one, keeps a previously shown type from staying
		// visible.
		HideCup(-1);
		ShowCup(inCupType, inColorIndex);
		
		cupType = inCupType;
		cupColorIndex = inColorIndex;
	}
	
	public void CycleCupColor()
	{
		// Wraps around: with 3 colors, index 2 becomes 0.
		cupColorIndex = (cupColorIndex + 1) % cups[cupType].cupColors.Length;
		UpdateCupGraphics();
	}
	
	private void HideCup(int inCupType)
	{
		if (inCupType == -1)
		{
			for (int i = 0; i < cups.Length; ++i)
			{
				HideCup(i);
			}
		}
		else
		{
			for (int i = 0; i < cups[inCupType].cupColors.Length; ++i)
			{
				cups[inCupType].cupColors[i].SetActive(false);
			}
		}
	}
	
	private void ShowCup(int inCupType, int inColor)
	{
		cups[inCupType].cupColors[inColor].SetActive(true);
	}
	
	public Material GetCurrentCupMaterial()
	{
		Material cupMaterial = null;
		
		Renderer cupRenderer = cups[cupType].cupColors[cupColorIndex].GetComponentInChildren<Renderer>();
		if (cupRenderer)
		{
			cupMaterial = cupRenderer.material;
		}
		
		return cupMaterial;
	}
}
