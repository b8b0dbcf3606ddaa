/*
 * Edits the colours and eyes of the pet previewed by the shop window. It reads and writes
 * UI_Window_PetShop.instance.spawnedPetInfo, and after each change calls
 * ApplyChangesToRegisteredActors so the spawned actor shows it. On open it waits frame by frame
 * until that pet exists, then seeds the three colour wheels from its colour def IDs. Two tabs
 * switch between a colours group and an eyes group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_PetShop_Customize : UIWindow 
{	
	public enum TabMenu
	{
		COLOR,
		EYES
	}
	
	/// <summary>
	/// Set in OnOpen and cleared in OnClose.
	/// </summary>
	public static UI_Window_PetShop_Customize instance = null;

	private float m_setRecursivelyTimer = 0.0f;

	[Header("Tabs")]
	public GameObject tabColor;
	
	public GameObject tabColorUnselected;
	
	public GameObject tabEyes;
	
	public GameObject tabEyesUnselected;
	
	public GameObject groupEyes;
	
	public GameObject groupColors;
	
	[Header("ColorWheels")]
	
	public UIColorWheel colorWheel_Color1;
	
	public UIColorWheel colorWheel_Color2;
	
	public UIColorWheel colorWheel_Eyes;
	
	/// <summary>
	/// Null while no shop window is open or while the shop is respawning its preview pet.
	/// </summary>
	public PetInfo selectedPet
	{
		get
		{
			if (UI_Window_PetShop.instance != null)
			{
				return UI_Window_PetShop.instance.spawnedPetInfo;
			}
			
			return null;
		}
	}
	
	private TabMenu selectedTab;
	
	/// <summary>
	/// The selected tab header is raised 20 units on Y; the other sits at zero.
	/// </summary>
	private Vector3 selectedTabOffset = new Vector3(0.0f, 20.0f, 0.0f);
		
	/// <summary>
	/// Starts on the COLOR tab.
	/// </summary>
	public override void MAwake ()
	{
		base.MAwake ();
		BtnClicked_TabColor();
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		instance = this;
		StartCoroutine(SetColors());
	}

	/// <summary>
	/// Polls once per frame, logging each time, until the shop has a spawned pet; only then can the
	/// wheels be given its three colour defs.
	/// </summary>
	private IEnumerator SetColors()
	{
		while (selectedPet == null)
		{
			Dbg.Log("Waiting for selectedPet");
			yield return null;
		}

		colorWheel_Color1.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(selectedPet.colorBody1DefID);
		colorWheel_Color2.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(selectedPet.colorBody2DefID);
		colorWheel_Eyes.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(selectedPet.colorEyeDefID);
	}

	protected override void OnClose()
	{
		base.OnClose();
		
		instance = null;
	}

	public void BtnClicked_TabColor()
	{
		SetTab (TabMenu.COLOR);
	}
	
	public void BtnClicked_TabEyes()
	{
		SetTab (TabMenu.EYES);
	}
	
	/// <summary>
	/// Each tab's unselected overlay shows while the other tab is active: COLOR shows
	/// tabEyesUnselected and groupColors and hides tabColorUnselected and groupEyes, EYES the
	/// reverse.
	/// </summary>
	private void SetTab(TabMenu inTab)
	{
		selectedTab = inTab;
		
		SharedUtils.SetActiveUI(tabColorUnselected, inTab == TabMenu.EYES);
		
		SharedUtils.SetActiveUI(tabEyesUnselected, inTab == TabMenu.COLOR);
		
		SharedUtils.SetActiveUI(groupColors, inTab == TabMenu.COLOR);
		
		SharedUtils.SetActiveUI(groupEyes, inTab == TabMenu.EYES);
		
		switch (inTab)
		{
		case TabMenu.COLOR:
			tabEyes.transform.localPosition = SharedUtils.Zero;
			
			tabColor.transform.localPosition = selectedTabOffset;
			break;
		case TabMenu.EYES:
			tabEyes.transform.localPosition = selectedTabOffset;
			
			tabColor.transform.localPosition = SharedUtils.Zero;
			break;
		}
	}
	
	/// <summary>
	/// Writes into the shop's spawnedPetInfo, the same object selectedPet returns, then pushes the
	/// change to the registered actors.
	/// </summary>
	public void SetBodyColor1(ColorDef inColor)
	{
		UI_Window_PetShop.instance.spawnedPetInfo.colorBody1DefID = inColor.defID;
		
		selectedPet.ApplyChangesToRegisteredActors();
	}
	
	public void SetBodyColor2(ColorDef inColor)
	{
		UI_Window_PetShop.instance.spawnedPetInfo.colorBody2DefID = inColor.defID;
		
		selectedPet.ApplyChangesToRegisteredActors();
	}
	
	public void SetEyeColor(ColorDef inColor)
	{
		UI_Window_PetShop.instance.spawnedPetInfo.colorEyeDefID = inColor.defID;
		
		selectedPet.ApplyChangesToRegisteredActors();
	}
	
	/// <summary>
	/// Linear search of the eye chart for the first def with the given bundle ID; if none matches,
	/// eyeDefID is set to null.
	/// </summary>
	public void SetEyes(string inBundleID)
	{
		string eyeDefID = null;
		
		List<AvatarEyeDef> defList = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.defList;
		
		for (int i = 0; i < defList.Count; i++)
		{
			if (defList[i].bundleID == inBundleID)
			{
				eyeDefID = defList[i].defID;
				
				break;
			}
		}
		
		selectedPet.eyeDefID = eyeDefID;
		
		selectedPet.ApplyChangesToRegisteredActors();
	}
	
	public void CloseColorWheels()
	{
		colorWheel_Color1.CloseRingMenu();
		
		colorWheel_Color2.CloseRingMenu();
		
		colorWheel_Eyes.CloseRingMenu();
	}
}
