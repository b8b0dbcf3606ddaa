/*
 * Tutorial step entries: a game object ID, popup localization and texture refs, a highlight ref
 * and a NextTutorial string, each read from the column of the same name.
 */
using System;

[Serializable]
public class TutorialDef : BaseDef
{
	public string GameObjectID;
	public string PopupLocalizationRef;
	public string PopupTextureRef;
	public string HighlightRef;
	public string NextTutorial;

	public override void LoadEntry()
	{
		base.LoadEntry();
		GameObjectID = LoadString("GameObjectID");
		PopupLocalizationRef = LoadString("PopupLocalizationRef");
		PopupTextureRef = LoadString("PopupTextureRef");
		HighlightRef = LoadString("HighlightRef");
		NextTutorial = LoadString("NextTutorial");
	}
}

public class TutorialChartData : ChartDataObject<TutorialDef, TutorialChartData>
{
}
