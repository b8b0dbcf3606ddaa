/*
 * Sets a UILabel's text to the localized string for defId when the managed behaviour starts.
 */
using UnityEngine;
[ManagedBehaviourManager("WindowManager")]

public class UI_Label_Localize : ManagedBehaviour 
{
	public UILabel label;
	[RootSelector("Def Name", "LocalizationChartData")]
	public string defId;
	
	public override void MStart()
	{		
		base.MStart();
		label.text  = LocalizationChartData.GetString(defId);
	}
	
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, so label defaults to
	/// the UILabel on the same object.
	/// </summary>
	void Reset ()
	{
		label = GetComponent<UILabel>();
	}
	
}// class UI_Label_Localize
