/*
 * An entry in the offline-mode menu that stands for either a fact or a mini-game. Setup casts the
 * definition to the type that matches the menu kind. It then sets the localized label and the
 * window's shared texture for that kind, and names the object after the label. A click on a fact
 * opens the facts window and fills it once that window's instance exists. A click on a game closes
 * the offline window and teleports to the mini-game's level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_OfflineModeItem : ManagedBehaviour
{
	private UI_Window_OfflineMode.OfflineModeMenu _type;
	public UITexture texture;
	public UILabel label;
	private BaseDef _def;

	/// <summary>the group to enable when content is not downloaded</summary>
	public GameObject groupNotDownloaded;

	public void Setup(BaseDef inDef, UI_Window_OfflineMode.OfflineModeMenu inType)
	{
		_type = inType;
		_def = inDef;

		// Menu kinds other than Facts and Games leave the label and texture untouched, so the
		// object is named after whatever text the label already held.
		switch (_type)
		{
			case UI_Window_OfflineMode.OfflineModeMenu.Facts:
				{
					FactsDef def = _def as FactsDef;
					label.text = LocalizationChartData.GetString(def.localizedNameID);
					texture.mainTexture = UI_Window_OfflineMode.instance.textureFact;
				}
			break;
			case UI_Window_OfflineMode.OfflineModeMenu.Games:
				{
					MiniGameDef def = _def as MiniGameDef;
					label.text = LocalizationChartData.GetString(def.localizedNameID);
					texture.mainTexture = UI_Window_OfflineMode.instance.textureMiniGame;
				}
			break;
		}

		name = label.text;
	}
	
	public void BtnClicked()
	{
		switch(_type)
		{
			case UI_Window_OfflineMode.OfflineModeMenu.Facts:
			{
				FactsDef def = _def as FactsDef;
				GCR.instance.StartCoroutine(SetupFacts(def));
			}
			break;
			case UI_Window_OfflineMode.OfflineModeMenu.Games:
			{
				WindowManager.CloseWindow("UI_Window_OfflineMode");

				MiniGameDef def = _def as MiniGameDef;
				LevelDef levelDef = LevelChartData.GetDefWithDefID(def.levelRef);
				LevelManager.instance.TeleportToLevel(levelDef.defName);
			}
			break;
		}

	}

	private IEnumerator SetupFacts(FactsDef inDef)
	{
		WindowManager.OpenWindow("UI_Window_Facts");

		// The static instance is polled each frame rather than assumed to be set right after
		// OpenWindow. This button's transform is passed along with the fact ID.
		while (UI_Window_Facts.instance == null)
		{
			yield return null;
		}
		UI_Window_Facts.instance.Setup(inDef.defID, this.transform);
	}
}
