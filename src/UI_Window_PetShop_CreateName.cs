/*
 * Shows a pet name built from two selector barrels joined by a single space. When the window
 * finishes opening it either randomises both selectors after a 0.5 second delay or builds the name
 * at once and hides the initial loading group.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_PetShop_CreateName : UIWindow 
{
	[System.Serializable]
	public class NameGeneratorSelectors
	{
		public UI_SelectName nameSelector01;
		public UI_SelectName nameSelector02;
	}
	
	public NameGeneratorSelectors nameGenerator;
	
	[Header("Generated Name")]
	public UILabel label_generatedName;
	
	private string _generatedName;
	
	[Header("Loading")]
	public GameObject groupInitialLoading;
	
	public bool randomizeOnEnable = true;

	public string GeneratedName
	{
		get
		{
			return _generatedName;
		}
	}
	
	protected override void OnOpenComplete ()
	{
		base.OnOpenComplete ();
		
		if (randomizeOnEnable)
		{
			Invoke("RandomizeName", 0.5f);
		}
		else
		{
			UpdateName();
			
			SharedUtils.SetActiveUI(groupInitialLoading, false);
		}
	}
	
	public void UpdateSecondBarrelLabelsWithGender(bool inFemale)
	{
		nameGenerator.nameSelector02.UpdateLabelsWithGender(inFemale);
	}
	
	/// <summary>
	/// Rebuilds _generatedName from both selectors' current picks, shows it, plays tween group 8
	/// and a sound; GeneratedName returns the last value built here and is null before the first
	/// call.
	/// </summary>
	public void UpdateName()
	{
		_generatedName = nameGenerator.nameSelector01.selectedName + " " + nameGenerator.nameSelector02.selectedName;
		
		label_generatedName.text = _generatedName;
		
		UIUtils.PlayTweenGroup(base.gameObject, 8, true, true);

        AudioManager.instance.PlaySound("17911");
	}
	
	/// <summary>
	/// Clearing randomizeOnEnable makes later opens build the name directly instead of rerolling
	/// it.
	/// </summary>
	public void RandomizeName()
	{
		SharedUtils.SetActiveUI(groupInitialLoading, false);
		
		nameGenerator.nameSelector01.SelectRandomName();
		
		nameGenerator.nameSelector02.SelectRandomName();
		
		AudioManager.instance.PlaySound("17912");
		
		randomizeOnEnable = false;
	}
}
