/*
 * Fills a grid with one button per configured option when the window opens, then sets a user
 * variable.
 */
using UnityEngine;

public class UI_Popup_WhatNext : FENSANOR.NGUI.UIWindow
{
	[System.Serializable]
	public class WhatNextOption
	{
        /// <summary>
        /// Each option is edited in the inspector through chart-backed selectors and passed whole
        /// to the button's Setup.
        /// </summary>
        [RootSelectorAttribute("Level ID", "LevelChartData", false, false)]
		public string levelID;

        [RootSelectorAttribute("Localization", "LocalizationChartData", false, false)]
        public string locString;

        [RootSelectorAttribute("Image", "ImageChartData", false, false)]
        public string imageString;

        [RootSelectorAttribute("Window", "WindowChartData", false, false)]
        public string windowIdString;

		public bool GoToDen;
	}


	public WhatNextOption[]	options			= null;
	public UI_Btn_WhatNext	buttonPrefab	= null;
	public UIGrid			grid			= null;


	protected override void OnOpen()
	{
		base.OnOpen();
		BuildButtons();
        // Runs after the buttons are built, on every open.
        UserInfo.Me.SetUserVar("20515", 6, true, false);
	}

	void BuildButtons()
	{
		for (int i=0; i<options.Length; ++i)
		{
			// Each new button is parented under the grid, and its local position, scale and
			// rotation are reset so values from the prefab are not carried over.
			UI_Btn_WhatNext button = SharedUtils.Instance(buttonPrefab) as UI_Btn_WhatNext;
			button.transform.parent = grid.transform;
			button.transform.localPosition = SharedUtils.Zero;
			button.transform.localScale = SharedUtils.One;
			button.transform.localRotation = SharedUtils.Identity;
			button.Setup(options[i]);
		}

		// Asks the grid to lay the new children out.
		grid.repositionNow = true;
	}
	
	
}
