using System;
using UnityEngine;

/// <summary>
/// The game's standard button: its look (type) and its label; a DISABLED button does not click.
/// </summary>
public class UI_Btn_Master : MonoBehaviour
{
	public enum EType
	{
		GREEN,
		DISABLED
	}

	/// <summary>
	/// The markers an item's button shows for the item's store status.
	/// </summary>
	[Serializable]
	public class ObjectStoreStatus
	{
		public GameObject statusNone;
		public GameObject statusNew;
		public GameObject statusOnSale;
		public GameObject statusClearance;
		public GameObject statusEndangered;
		public GameObject statusDev;
	}

	public EType type;
	public UILabel labelButton;

	public void SetType(EType inType)
	{
		type = inType;
		UIButton button = GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = inType != EType.DISABLED;
		}
	}
}
