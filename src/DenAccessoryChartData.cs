using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item that furnishes a den: what kind it is, where it goes (floor or wall), how it stacks and
/// whether it can be climbed, its store-table pose, its sort tags and its colour choices.
/// </summary>
[Serializable]
public class DenAccessoryDef : PurchasableDef
{
	/// <summary>
	/// NONE is an ordinary item; flooring and wallpaper retint the den itself.
	/// </summary>
	public enum EItemType
	{
		NONE,
		FLOORING,
		WALLPAPER,
		FISH
	}

	/// <summary>
	/// NONE (no location given) is placed like a wall item.
	/// </summary>
	public enum EItemLocation
	{
		NONE,
		GROUND,
		WALL
	}

	public EItemType itemType;
	public EItemLocation itemLocation;

	public bool canClimb;
	public bool canStack;
	public bool canStackOn;
	public bool flipWallAlignment;

	public List<string> sortTags = new List<string>();

	public Vector3 tablePosition = Vector3.zero;
	public Vector3 tableRotation = Vector3.zero;
	public float tableScale = 1.0f;

	public List<List<string>> colorDefIDs = new List<List<string>>();
	public List<List<Color>> colors = new List<List<Color>>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		itemType = (EItemType)LoadInt("ItemType");
		itemLocation = (EItemLocation)LoadInt("ItemLocation");

		canClimb = LoadBool("CanClimb", false);
		canStack = LoadBool("CanStack", false);
		canStackOn = LoadBool("CanStackOn", false);
		flipWallAlignment = LoadBool("FlipWallAlignment", false);

		// As for avatar accessories, an empty cell gives a single empty tag.
		sortTags.Clear();
		foreach (string tag in LoadString("SortTag").Split('&'))
		{
			sortTags.Add(tag);
		}

		tableScale = LoadFloat("TableScale");
		tablePosition = LoadVector3("TablePosition");
		tableRotation = LoadVector3("TableRotation");

		colorDefIDs = LoadColorRefList("ColorList");
	}
}

/// <summary>
/// The den items; their bundles live under "DenAccessories/".
/// </summary>
public class DenAccessoryChartData : ChartDataObject<DenAccessoryDef, DenAccessoryChartData>
{
	public override string BundleRoot { get { return "DenAccessories/"; } }

	/// <summary>
	/// Resolves each def's colour IDs to colours, as AvatarAccessoryChartData.Init does; an ID with
	/// no colour def is logged and skipped.
	/// </summary>
	public IEnumerator Init()
	{
		for (int iDef = 0; iDef < defList.Count; iDef++)
		{
			DenAccessoryDef def = defList[iDef];
			def.colors = new List<List<Color>>();

			for (int iGroup = 0; iGroup < def.colorDefIDs.Count; iGroup++)
			{
				List<Color> group = new List<Color>();
				foreach (string colorDefID in def.colorDefIDs[iGroup])
				{
					ColorDef colorDef = ColorChartData.GetDefWithDefID(colorDefID, true);
					if (colorDef == null)
					{
						Dbg.LogError("No colour def " + colorDefID + " for: " + def.defName);
					}
					else
					{
						group.Add(colorDef.primaryColor);
					}
				}
				def.colors.Add(group);
			}
		}
		yield break;
	}
}
