using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The avatar's name badge in the customizer: a name bar with the avatar's name and a badge
/// beside it. Opened up it lists every bar and badge of the name badge chart to choose from;
/// minimized it shows only the current bar and badge.
/// </summary>
public partial class UI_Window_NameBadge : UIWindow
{
	public UILabel labelAvatarName;
	public UISprite spriteNameBar;
	public UITexture textureNameBadge;
	/// <summary>
	/// The lists of bars and badges, hidden while minimized.
	/// </summary>
	public GameObject groupChoices;
	public UIGrid gridBars;
	public UIGrid gridBadges;
	public UI_Btn_NameBadge_Bar barPrefab;
	public UI_Btn_NameBadge_Badge badgePrefab;
	/// <summary>
	/// Spins the badge when a new one is picked.
	/// </summary>
	public TweenRotation tweenBadgeRotation;

	private bool _built;

	protected override void OnOpen()
	{
		base.OnOpen();
		if (!_built)
		{
			_built = true;
			GCR.instance.StartCoroutine(BuildChoices());
		}
	}

	/// <summary>
	/// One button per chart row: bars use the atlas sprite named by the row, badges load their
	/// texture from the row's bundle.
	/// </summary>
	private IEnumerator BuildChoices()
	{
		List<NameBadgeDef> defs = ChartDataObject<NameBadgeDef, NameBadgeChartData>.instance.defList;
		for (int i = 0; i < defs.Count; i++)
		{
			NameBadgeDef def = defs[i];
			if (def.badgeType == NameBadgeDef.EBadgeType.BAR)
			{
				UI_Btn_NameBadge_Bar bar = SharedUtils.Instantiate(barPrefab);
				SharedUtils.SetParentUI(bar.transform, gridBars.transform);
				bar.Setup(def, this);
			}
			else
			{
				Texture texture = null;
				yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture>(def.fullBundleID, loaded => texture = loaded));
				UI_Btn_NameBadge_Badge badge = SharedUtils.Instantiate(badgePrefab);
				SharedUtils.SetParentUI(badge.transform, gridBadges.transform);
				badge.Setup(texture, this);
				badge.UpdateColor(def);
			}
		}
		gridBars.repositionNow = true;
		gridBadges.repositionNow = true;
	}

	/// <summary>
	/// Minimized shows only the current bar and badge; otherwise the choices show too.
	/// </summary>
	public void NameBadgeMin(bool inMin)
	{
		SharedUtils.SetActiveUI(groupChoices, !inMin);
	}

	/// <summary>
	/// Shows the name of the avatar being customized; the customizer calls it as it opens, and the
	/// badge shows with it.
	/// </summary>
	public void SetAvatarName()
	{
		Open();
		labelAvatarName.text = UserInfo.Me.User.CurrentAvInfo.LocalizedName;
	}

	public void SetNameBarTexture(NameBadgeDef inDef)
	{
		spriteNameBar.spriteName = inDef.assetName;
		labelAvatarName.color = inDef.labelColor;
	}

	/// <summary>
	/// Spins the badge from the start, so a new pick turns in.
	/// </summary>
	public void RotateBadge()
	{
		tweenBadgeRotation.ResetToBeginning();
		tweenBadgeRotation.PlayForward();
	}

	public void SetNameBadgeTexture(Texture inTexture)
	{
		textureNameBadge.mainTexture = inTexture;
		textureNameBadge.MakePixelPerfect();
	}
}
