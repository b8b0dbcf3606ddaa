using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The offline menu: a grid of buttons, one for each fact or each mini-game, by the menu chosen.
/// </summary>
public class UI_Window_OfflineMode : UIWindow
{
	public enum OfflineModeMenu
	{
		Facts,
		Games
	}

	public static UI_Window_OfflineMode instance { get; private set; }

	public Texture textureFact;
	public Texture textureMiniGame;
	public UIGrid gridItems;
	public UI_Btn_OfflineModeItem itemPrefab;

	private readonly List<UI_Btn_OfflineModeItem> _items = new List<UI_Btn_OfflineModeItem>();

	protected override void OnOpen()
	{
		instance = this;
		ShowMenu(OfflineModeMenu.Facts);
	}

	protected override void OnCloseComplete()
	{
		instance = null;
	}

	public void BtnClicked_Facts()
	{
		ShowMenu(OfflineModeMenu.Facts);
	}

	public void BtnClicked_Games()
	{
		ShowMenu(OfflineModeMenu.Games);
	}

	/// <summary>
	/// Back to the login window.
	/// </summary>
	public void BtnClicked_Close()
	{
		Close();
		WindowManager.OpenWindow("UI_Window_Account_Login");
	}

	/// <summary>
	/// Fills the grid with a button for each def of the menu.
	/// </summary>
	public void ShowMenu(OfflineModeMenu inMenu)
	{
		foreach (UI_Btn_OfflineModeItem item in _items)
		{
			Destroy(item.gameObject);
		}
		_items.Clear();

		List<BaseDef> defs = inMenu == OfflineModeMenu.Facts
			? FactsChartData.instance.defList.ConvertAll(def => (BaseDef)def)
			: MiniGameChartData.instance.defList.ConvertAll(def => (BaseDef)def);
		foreach (BaseDef def in defs)
		{
			UI_Btn_OfflineModeItem item = Instantiate(itemPrefab, gridItems.transform);
			item.gameObject.SetActive(true);
			item.Setup(def, inMenu);
			_items.Add(item);
		}
		gridItems.Reposition();
	}
}
