/*
 * Makes up one row in the inbox list: it holds its message data, colours itself for the read,
 * unread and selected states, and loads a type icon. Clicking it clears the highlights on all rows
 * through the owning UI_Inbox and marks itself selected, which sets UI_Inbox.selectedInboxItem and
 * may send a read request. It then fills the window's detail pane.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManager("WindowManager")]
public class UI_Inbox_Item : ManagedBehaviour {
	private UI_Inbox _messageWindow;

	public Color 		unreadMessageColor;
	public Color 		selectedMessageColor;
	public Color 		unselectedMessageColor;
	public Color 		nameLabelSelectedColor;
	public Color 		nameLabelUnselectedColor;
	public Color 		nameLabelUnreadColor;

	public GameObject 	newMailIcon;
	public UILabel 		labelMessageFrom;
	public UILabel 		labelMessageDate;
	public UILabel 		labelMessagePreview;
	public UISprite		spriteBG;

	public Texture2D	messageTexture;
	public Texture2D	stampTexture;
	public UITexture	textureIcon;

	public	UIWidget	btnWidget;

	public JagInfo		jagInfo;

	public override void MStart() {
		base.MStart();
		SharedUtils.SetActiveUI(gameObject, false);
		SharedUtils.SetActiveUI(gameObject, true);
	}

	public override void MUpdate() {
		base.MUpdate();
	}

	public void SetMessageWindow(UI_Inbox inMessageWindow) {
		_messageWindow = inMessageWindow;
	}
	
	/// <summary>
	/// Buddy requests get their own icon and a localized preview that replaces the message text.
	/// </summary>
	public void SetJagInfo(JagInfo inJag) {
		jagInfo = inJag;
		
		if (jagInfo.Type == JagInfo.JagType.BUDDY) {
			GCR.instance.StartCoroutine(SetIconTexture("18990"));
			
			labelMessagePreview.text = LocalizationChartData.GetString("17521");
		}
		else {
			GCR.instance.StartCoroutine(SetIconTexture("18989"));
		}
	}
	
	/// <summary>
	/// Waits for the bundled texture, and a missing image def leaves the icon empty. The null check
	/// stops the assignment when the row was destroyed meanwhile, since MOnDestroy clears
	/// textureIcon.
	/// </summary>
	public IEnumerator SetIconTexture(string inImageDef) {
		Texture2D myTex = null;
		ImageDef setImageDef = ImageChartData.GetDefWithDefID(inImageDef);
		if (setImageDef != null) {
			yield return GCR.instance.StartCoroutine(
				SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture2D>(setImageDef.bundleID,
				                                                                 delegate (Texture2D loadedTex) {
					myTex = loadedTex;
			}));
		}

		if (textureIcon == null) {
			yield break;
		}
		textureIcon.mainTexture = myTex;
		textureIcon.MakePixelPerfect();
	}
	
	public override void MOnDestroy() {
		base.MOnDestroy();
		
		messageTexture = null;
		stampTexture = null;
		textureIcon = null;
	}

	public void OnClick() {
		_messageWindow.ResetSelected();
		MarkSelected();

		_messageWindow.UpdateMessage(this);
		_messageWindow.UpdateMessageStamp(this);
	}

	public void MarkRead() {
		// bg
		spriteBG.color = unselectedMessageColor;
		
		// label
		labelMessageFrom.color = nameLabelUnselectedColor;
		
		// new mail icon
		SharedUtils.SetActiveUI(newMailIcon, false);
	}
	
	/// <summary>
	/// Unread look; the new-mail icon still depends on jagInfo.IsRead.
	/// </summary>
	public void MarkUnread() {
		// bg
		spriteBG.color = unreadMessageColor;
		
		// label
		labelMessageFrom.color = nameLabelUnreadColor;
		
		// new mail icon
		SharedUtils.SetActiveUI(newMailIcon, (jagInfo.IsRead == false));
	}

	/// <summary>
	/// Sends the read request only while IsRead is false; IsRead itself is not changed here.
	/// </summary>
	public void MarkSelected() {
		if (jagInfo.IsRead == false) {
			JagXtHandler.RequestJagRead(jagInfo.MessageID);
		}

		UI_Inbox.selectedInboxItem = this;

		// label
		labelMessageFrom.color = nameLabelSelectedColor;
		
		// bg
		spriteBG.color = selectedMessageColor;
	}

}
