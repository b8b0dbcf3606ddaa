/*
 * Recolors a gift popup's NGUI widgets from a named theme chosen at runtime. The first call to
 * SetTheme(string) snapshots the widgets' current colors and gradient flags into a "Default"
 * theme. It then searches the themes array by exact name and falls back to that snapshot when no
 * entry matches. The private SetTheme(PopupGiftTheme) writes each value onto whichever widgets are
 * assigned and skips the rest. SetDefaultTheme reuses the snapshot, so it only restores colors
 * after SetTheme(string) has run once; before that it passes null and nothing changes.
 */
using System;
using UnityEngine;

public class UI_Popup_Gift_ThemeChanger : MonoBehaviour
{
	#region Public NGUI Editor Fields

	[SerializeField, Space(10)]
	public UISprite mainBackground = null;
	public UITexture itemBackground = null;
    public UITexture itemBurstBackground = null;
    public UISprite mainTextBackground = null;
    public UISprite itemTextBackground = null;
    public UILabel mainTextLabel = null;
    public UILabel itemTextLabel = null;
    public UISprite[] buttonInlays = null;

    #endregion

    #region Public Play Maker Editor Fields

    [Serializable]
    public class PopupGiftTheme
	{
		public string name;
		public Color mainBackgroundColor;
		public Color itemBackgroundColor;
        public Color itemBurstBackgroundColor;
        public Color mainTextBgColor;
        public Color itemTextBgColor;
        public Color buttonInlayColor;
        public Color mainTextColor;
        public bool mainTextUsesGradient;
        public Color itemTextColor;
        public bool itemTextUsesGradient;
    }

	/// <summary>
	/// Searched by SetTheme(string), which reads its Length, so it must be assigned before that
	/// call.
	/// </summary>
	public PopupGiftTheme[] themes = null;

	#endregion

	#region Fields

	/// <summary>
	/// Built lazily on the first SetTheme(string) call and never rebuilt. It reflects the widget
	/// colors at that moment, not any edits made by later themes.
	/// </summary>
	private PopupGiftTheme _defaultTheme = null;

	#endregion

	#region Editor Functions

	/// <summary>
	/// Any widget left unassigned leaves its slot at default(Color), which is transparent black
	/// (0,0,0,0). Applying the default theme never writes that slot back, because the same widget
	/// is skipped there too.
	/// </summary>
	private void SetupDefaultTheme()
	{
		_defaultTheme = new PopupGiftTheme();
		_defaultTheme.name = "Default";
		if (mainBackground)
		{
			_defaultTheme.mainBackgroundColor = mainBackground.color;
		}
		if (itemBackground)
		{
			_defaultTheme.itemBackgroundColor = itemBackground.color;
		}
        if (itemBurstBackground)
        {
            _defaultTheme.itemBurstBackgroundColor = itemBurstBackground.color;
        }
        if (mainTextBackground)
        {
            _defaultTheme.mainTextBgColor = mainTextBackground.color;
        }
        if (itemTextBackground)
        {
            _defaultTheme.itemTextBgColor = itemTextBackground.color;
        }
        if (buttonInlays != null
            && buttonInlays.Length > 0)
        {
            // Only the first inlay is sampled; SetTheme later paints this one color onto every
            // inlay.
            _defaultTheme.buttonInlayColor = buttonInlays[0].color;
        }
        if (mainTextLabel)
        {
            _defaultTheme.mainTextColor = mainTextLabel.color;
            _defaultTheme.mainTextUsesGradient = mainTextLabel.applyGradient;
        }
        if (itemTextLabel)
        {
            _defaultTheme.itemTextColor = itemTextLabel.color;
            _defaultTheme.itemTextUsesGradient = itemTextLabel.applyGradient;
        }
	}

	public void SetDefaultTheme()
	{
		SetTheme(_defaultTheme);
	}

	public void SetTheme(string themeName)
	{
		if (_defaultTheme == null)
		{
			SetupDefaultTheme();
		}
		PopupGiftTheme theme = null;
		// Stops at the first entry whose name matches, so any later entries with the same name are
		// never used.
		for (int i = 0; i < themes.Length; ++i)
		{
			if (String.Compare(themes[i].name, themeName) == 0)
			{
				theme = themes[i];
				break;
			}
		}
		// A name that is unknown or null logs an error and falls back to the default snapshot
		// rather than leaving the widgets unchanged.
		if (theme == null)
		{
			Dbg.LogError("Could not find theme: " + themeName + ".  Using default theme");
			theme = _defaultTheme;
		}
		SetTheme(theme);
	}

	private void SetTheme(PopupGiftTheme theme)
	{
		if (theme != null)
		{
			if (mainBackground)
			{
				mainBackground.color = theme.mainBackgroundColor;
			}
			if (itemBackground)
			{
				itemBackground.color = theme.itemBackgroundColor;
			}
            if (itemBurstBackground)
            {
                itemBurstBackground.color = theme.itemBurstBackgroundColor;
            }
            if (mainTextBackground)
            {
                mainTextBackground.color = theme.mainTextBgColor;
            }
            if (itemTextBackground)
            {
                itemTextBackground.color = theme.itemTextBgColor;
            }
            // Each slot is checked on its own, so empty entries in the array are skipped without
            // stopping the loop.
            if (buttonInlays != null)
            {
                for (int i = 0; i < buttonInlays.Length; i++)
                {
                    if (buttonInlays[i])
                    {
                        buttonInlays[i].color = theme.buttonInlayColor;
                    }
                }
            }
            if (mainTextLabel)
            {
                mainTextLabel.color = theme.mainTextColor;
                mainTextLabel.applyGradient = theme.mainTextUsesGradient;
            }
            if (itemTextLabel)
            {
                itemTextLabel.color = theme.itemTextColor;
                itemTextLabel.applyGradient = theme.itemTextUsesGradient;
            }
        }
	}

	#endregion
}
