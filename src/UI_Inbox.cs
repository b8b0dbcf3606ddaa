/*
 * Runs the inbox window: a list of message rows and a detail pane for the selected row. Opening
 * requests the message list and subscribes to list, delete, push and update messages. It then
 * fills rows at once from the cached list and refills them when the list arrives. The static
 * selectedInboxItem, also written by each row's MarkSelected, decides which row the detail pane
 * and the background and stamp loads apply to. _currMessageSenderUserName and _currMessageID are
 * set by UpdateMessage and reset by ClearMessageWindow, and they feed the reply, buddy-card and
 * yes/no handlers. Closing removes the listeners and tweens the HUD back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using FENSANOR.NGUI;

public class UI_Inbox : UIWindow {
	public UIGrid			inboxGrid;
	public UI_Inbox_Item	inboxItemTemplate;
	public UIScrollView		inboxScroll;

	public UILabel 			userNameLabel;
	public UILabel 			messageTextLabel;
	public GameObject		groupYesNoButtons;
	public GameObject		groupNotYesNo;

	public UITexture		renderTexture;
	public UILabel			labelBuddyRequestFrom;

	public UITexture		backgroundTexture;
	public UITexture		stampTexture;
	public GameObject		loadingInboxGroup;
	public GameObject		loadingMessageGroup;

	public GameObject		messageWindow;
	public GameObject		groupTrashButton_Inbox;
	public UIButton			buttonReport;
	
	public UI_SpinWithMouse spinScript;
	public UILabel			labelBuddyRequest;
	
	public GameObject		groupInboxEmpty;

	/// <summary>
	/// Shared with UI_Inbox_Item, whose MarkSelected writes it; coroutines and network callbacks
	/// compare against it to ignore results for rows no longer shown.
	/// </summary>
	[HideInInspector] public static UI_Inbox_Item selectedInboxItem;

	private ICollection<JagInfo>			_jagList;

	private List<UI_Inbox_Item> 	_inboxItemList = new List<UI_Inbox_Item>();
	private string 					_currMessageSenderUserName = string.Empty;
	/// <summary>
	/// -1 means no message is shown; BtnClicked_Yes and BtnClicked_No do nothing while it is
	/// negative.
	/// </summary>
	private int						_currMessageID = -1;
	/// <summary>
	/// Sender of the shown message, or null when that user is not cached; reply and report both use
	/// it.
	/// </summary>
	private UserInfo				userInfo;

	/// <summary>
	/// Set only between OnOpen and OnClose.
	/// </summary>
	public static 			UI_Inbox 			instance = null;
	/// <summary>
	/// Toggles the trash button and the empty-inbox placeholder every frame from the row count, so
	/// they follow pushes and deletes without extra calls.
	/// </summary>
	public override void MUpdate() {
		base.MUpdate();
		SharedUtils.SetActiveUI(groupTrashButton_Inbox, _inboxItemList.Count > 0);
		SharedUtils.SetActiveUI(groupInboxEmpty, _inboxItemList.Count == 0);
	}
	
	/// <summary>
	/// Restores each row's read or unread look, which drops the selection highlight; a row's
	/// OnClick calls this before highlighting itself.
	/// </summary>
	public void ResetSelected() {
		for (int idx = 0; idx < _inboxItemList.Count; ++idx) {
			if (_inboxItemList [idx].jagInfo.IsRead) {
				_inboxItemList [idx].MarkRead();
			}
			else {
				_inboxItemList [idx].MarkUnread();
			}
		}
	}

	/// <summary>
	/// Runs after sorting, so the selected row is the one whose name sorts lowest; MarkSelected
	/// also sends a read request when that message is unread.
	/// </summary>
	private void MarkFirstSelected() {
		if (_inboxItemList.Count > 0) {
			selectedInboxItem = _inboxItemList [0];
			selectedInboxItem.MarkSelected();

			UpdateMessage(selectedInboxItem);
			UpdateMessageStamp(selectedInboxItem);
			inboxGrid.repositionNow = true;
		}
		else {
			ClearMessageWindow();
		}
	}
	
	protected override void OnOpen() {
		base.OnOpen();

		// The loading indicator stays up until FillInbox finishes.
		LoadingInbox(true);
		JagXtHandler.RequestJagList();
		// The first fill below uses whatever JagManager already holds; OnJagList refills when the
		// requested list arrives.
		MessageDispatcher.AddListener("OnJagList", OnJagList);

		// Row changes arrive separately: a delete carries an int[] of IDs, a push carries one
		// JagInfo, and an update carries an id and new text.
		MessageDispatcher.AddListener("Network.ed", OnJagDelete);
		MessageDispatcher.AddListener("Network.ep", OnJagPush);
		MessageDispatcher.AddListener("Network.eu", OnJagUpdate);

		instance = this;

		FillInbox();
		
		UI_HUD.instance.TweenOut();
		if (UI_DenCustomize.instance != null) {
			UI_DenCustomize.instance.TweenOut();
		}
		UI_HUD.instance.Loading(false);
	}
	
	protected override void OnClose() {
		base.OnClose();
		
		// Removing the same method groups that OnOpen added keeps repeated open and close cycles
		// from stacking handlers.
		MessageDispatcher.RemoveListener("OnJagList", OnJagList);
		MessageDispatcher.RemoveListener("Network.ed", OnJagDelete);
		MessageDispatcher.RemoveListener("Network.ep", OnJagPush);
		MessageDispatcher.RemoveListener("Network.eu", OnJagUpdate);
		
		instance = null;
		
		UI_HUD.instance.TweenIn();
		if (UI_DenCustomize.instance != null) {
			UI_DenCustomize.instance.TweenIn();
		}
		
		// A buddy request may have left the buddy viewer on with a spawned card, so it is switched
		// off and the card destroyed.
		if (UI_BuddyViewer.instance.isOn)
		{
			UI_BuddyViewer.instance.isOn = false;
			UI_BuddyViewer.instance.DestroyBuddyCardPlayer();
		}
		
		ClearMessageWindow();
	}

	/// <summary>
	/// Builds one row for a message, adds it to _inboxItemList and starts its image loads; callers
	/// sort the list afterwards.
	/// </summary>
	private UI_Inbox_Item CreateRow(Transform parent, JagInfo jagInfo) {
		UI_Inbox_Item newObj = (UI_Inbox_Item)GameObject.Instantiate(inboxItemTemplate);
		newObj.transform.SetParent(parent);
		// Match the parent's layer, since Instantiate keeps the template's layer.
		newObj.gameObject.layer = parent.gameObject.layer;
		newObj.transform.localPosition = SharedUtils.Zero;
		newObj.transform.localScale = SharedUtils.One;
		newObj.transform.localRotation = SharedUtils.Identity;

		newObj.SetMessageWindow(this);
		// Both edges are anchored to the scroll view with zero offset, so the row's width follows
		// the scroll view.
		newObj.btnWidget.leftAnchor.target = inboxScroll.transform;
		newObj.btnWidget.leftAnchor.absolute = 0;
		newObj.btnWidget.rightAnchor.target = inboxScroll.transform;
		newObj.btnWidget.rightAnchor.absolute = 0;

		// MarkRead or MarkUnread below sets the icon's final visibility.
		SharedUtils.SetActiveUI(newObj.newMailIcon, jagInfo.IsRead);
		// Prefer the cached user's name; otherwise format the raw sender name with its status.
		UserInfo fromUserInfo = UserInfo.GetByUserName(jagInfo.SenderUserName);
		var fromUserName = ((fromUserInfo != null)
			? fromUserInfo.GetUserName()
			: SharedUtils.GetDisplayUserName(jagInfo.SenderUserName, jagInfo.UserNameStatus));
		
		newObj.labelMessageFrom.text 	= fromUserName;
		newObj.labelMessageDate.text 	= "MM/DD/YYYY";
		newObj.labelMessagePreview.text = jagInfo.MessageText;
		
		// The name is the sort key: 10000 minus the ID, padded to four digits, then the ID, so
		// higher IDs sort first. For example, ID 42 gives 9958-42 and ID 7 gives 9993-7, so 42
		// comes before 7.
		string temp = (10000 - jagInfo.MessageID).ToString("0000") + "-" + jagInfo.MessageID.ToString();
		newObj.name = temp;
		
		if (jagInfo.IsRead) {
			newObj.MarkRead();
		}
		else {
			newObj.MarkUnread();
		}
		
		_inboxItemList.Add(newObj);
		// Must run before the loads below, which read the row's jagInfo on their first step.
		newObj.SetJagInfo(jagInfo);
		
		// Both loads target the shared background and stamp textures, not the row; each is written
		// only for the selected row, and the callbacks only refresh the window for the currently
		// selected row.
		GCR.instance.StartCoroutine(GetJagImage(newObj, BGCallback));
		GCR.instance.StartCoroutine(GetJagStamp(newObj, StampCallback));
		
		return newObj;
	}

	private delegate void OnBGImageLoaded(UI_Inbox_Item inInboxItem);
	/// <summary>
	/// Shows the message loading indicator, waits for the end of the frame, then puts the card
	/// image into the shared background only if this row is still selected. The callback, and with
	/// it BGCallback's hiding of the indicator, runs only when the image def is found.
	/// </summary>
	private System.Collections.IEnumerator GetJagImage(UI_Inbox_Item inInboxItem, OnBGImageLoaded callback) {
		LoadingMessage(true);

		ImageDef reqImageDef = ImageChartData.GetDefWithDefID(inInboxItem.jagInfo.CardImageDefId);
		if (reqImageDef != null) {
			// need to wait for our prefs to load
			yield return new WaitForEndOfFrame();
			
			if (selectedInboxItem == inInboxItem) {
				SharedUtils.SetIconUsingImageDef(reqImageDef, backgroundTexture, SharedUtils.EImageQuality.HQ, null, false);
			}
			if (callback != null) {
				callback(inInboxItem);
			}
		}
	}
	/// <summary>
	/// Refreshes the detail pane only for the still-selected row, and hides the loading indicator
	/// either way.
	/// </summary>
	private void BGCallback(UI_Inbox_Item inInboxItem) {
		// don't set the message if we've already opened a different message
		if (selectedInboxItem == inInboxItem) {
			UpdateMessage(inInboxItem);
		}

		LoadingMessage(false);
	}
	
	private delegate void OnStampImageLoaded(UI_Inbox_Item inIboxItem);
	/// <summary>
	/// Uses the same wait and selected-row check as GetJagImage, but for the stamp; here the
	/// callback runs whether or not the stamp def exists.
	/// </summary>
	private System.Collections.IEnumerator GetJagStamp(UI_Inbox_Item inInboxItem, OnStampImageLoaded callback) {
		ImageDef reqImageDef = ImageChartData.GetDefWithDefID(inInboxItem.jagInfo.StampImageDefId);
		if (reqImageDef != null) {
			// need to wait for our prefs to load
			yield return new WaitForEndOfFrame();

			if (selectedInboxItem == inInboxItem) {
				SharedUtils.SetIconUsingImageDef(reqImageDef, stampTexture, SharedUtils.EImageQuality.HQ, null, false);
			}
		}

		if (callback != null) {
			callback(inInboxItem);
		}
	}
	/// <summary>
	/// UpdateMessageStamp copies the row's stampTexture only when the row has one.
	/// </summary>
	private void StampCallback(UI_Inbox_Item inInboxItem) {
		// don't set the message if we've already opened a different message
		if (selectedInboxItem == inInboxItem) {
			UpdateMessageStamp(inInboxItem);
		}
	}
	
	/// <summary>
	/// The message carries one JagInfo under jags. The new row is created and the list re-sorted by
	/// name, but the selection and the detail pane are left as they are.
	/// </summary>
	private void OnJagPush(IMessage inMsg) {
		DictionaryMessage message = inMsg as DictionaryMessage;
		CreateRow(inboxGrid.transform, (JagInfo)message["jags"]);
		
		// sort
		_inboxItemList.Sort( (l, r) => { return l.name.CompareTo(r.name); } );
		inboxGrid.repositionNow = true;
	}
	/// <summary>
	/// Removes the rows whose IDs are in the message, then keeps the selection at the same list
	/// position, clamped to the new end. Example: five rows with index 4 selected; deleting that
	/// row leaves four, and Min(4, 3) picks index 3.
	/// </summary>
	private void OnJagDelete(IMessage inMsg) {
		DictionaryMessage message = inMsg as DictionaryMessage;
		int[] jagIDs = (int[])message["jags"];

		// Captured before removal, since the selected row itself may be deleted; if it is not in
		// the list, -1 comes back and Max below turns it into index 0.
		int selectedObjIDx = _inboxItemList.IndexOf(selectedInboxItem);
		
		for (int jagIDsIdx = 0; jagIDsIdx < jagIDs.Length; ++jagIDsIdx) {
			UI_Inbox_Item destroyObject = _inboxItemList.Find(item => (item.jagInfo.MessageID == jagIDs[jagIDsIdx]));
			_inboxItemList.Remove(destroyObject);
			GameObject.Destroy(destroyObject.gameObject);
		}
		
		if (_inboxItemList.Count == 0) {
			selectedInboxItem = null;
		}
		else {
			selectedInboxItem = _inboxItemList[Mathf.Max(0, Mathf.Min(selectedObjIDx, _inboxItemList.Count - 1))];
		}
		
		if (selectedInboxItem != null) {
			selectedInboxItem.MarkSelected();
			UpdateMessage(selectedInboxItem);
			UpdateMessageStamp(selectedInboxItem);
		}
		else {
			ClearMessageWindow();
		}

		inboxGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Changes the preview text of the row with the given id, and also the body text when that
	/// message is the one shown.
	/// </summary>
	private void OnJagUpdate(IMessage inMsg) {
		DictionaryMessage message = inMsg as DictionaryMessage;
		int id = (int)message["id"];
		string newMessage = (string)message["message"];

		UI_Inbox_Item item = _inboxItemList.Find(i => i.jagInfo.MessageID == id);
		if (item != null) {
			item.labelMessagePreview.text = newMessage;
			
			if (_currMessageID == id) {
				messageTextLabel.text = newMessage;
			}
		}
	}

	
	
	#region Message list functions
	
	private void OnJagList(IMessage inMsg) {
		FillInbox();
	}
	
	/// <summary>
	/// Rebuilds all rows from JagManager's list: destroys the old rows, creates one per message,
	/// plays a sound when the list is not empty, sorts by row name and selects the first row.
	/// </summary>
	private void FillInbox() {
		_jagList = SingletonManagerBase<JagManager>.instance.JagList;

		// remove old rows
		foreach (var item in _inboxItemList) {
			GameObject.Destroy(item.gameObject);
		}
		_inboxItemList.Clear();
		
		foreach (var item in _jagList) {
			CreateRow(inboxGrid.transform, item);
		}
		
		if (_jagList.Count > 0) {
			SingletonManagerBase<AudioManager>.instance.PlaySound("19737", Vector3.zero);
		}

		// sort
		_inboxItemList.Sort( (l, r) => { return l.name.CompareTo(r.name); } );

		MarkFirstSelected();
		

		LoadingInbox(false);
	}
	
	/// <summary>
	/// Fills the detail pane for a row. Buddy requests show yes/no buttons and a 3D avatar preview
	/// and hide the loading indicator at once; other messages load the card image and hide the
	/// indicator in OnTextureDownloaded.
	/// </summary>
	public void UpdateMessage(UI_Inbox_Item inJag) {
		bool isBRequest = (inJag.jagInfo.Type == JagInfo.JagType.BUDDY);
		LoadingMessage(true);
		
		SharedUtils.SetActiveUI(messageWindow, true);
		// Cleared first so the previous message's images are not shown while the new ones load.
		backgroundTexture.mainTexture = null;
		stampTexture.mainTexture = null;
		
		// Falls back to the display name when the sender is not cached, as CreateRow does.
		userInfo = UserInfo.GetByUserName(inJag.jagInfo.SenderUserName);
		userNameLabel.text 		= (userInfo != null) ? userInfo.GetUserName() : SharedUtils.GetDisplayUserName(inJag.jagInfo.SenderUserName, inJag.jagInfo.UserNameStatus);
		messageTextLabel.text 	= BubbleChat.GetJagStringFromString(inJag.jagInfo.MessageText);
		
		// Report is offered only when the raw text contains no comma.
		bool hasNoArgsMessage	= !inJag.jagInfo.MessageText.Contains(",");
		SharedUtils.SetActiveUI(buttonReport.gameObject, hasNoArgsMessage);
		
		// Kept for the reply, buddy-card and yes/no handlers, and for the avatar callback in
		// OnBuddyRequestJagSelected.
		_currMessageSenderUserName = inJag.jagInfo.SenderUserName;
		_currMessageID = inJag.jagInfo.MessageID;
		
		SharedUtils.SetActiveUI(groupYesNoButtons, 	isBRequest);
		SharedUtils.SetActiveUI(groupNotYesNo, 		!isBRequest);
		UI_BuddyViewer.instance.isOn = isBRequest;
		
		if (isBRequest) {
			OnBuddyRequestJagSelected();

			LoadingMessage(false);
			
			labelBuddyRequest.text = LocalizationChartData.GetString("22090");
			labelBuddyRequestFrom.text = (userInfo != null) ? userInfo.GetUserName() : userNameLabel.text;
		}
		else {
			SharedUtils.SetIconUsingImageDefID(inJag.jagInfo.CardImageDefId, backgroundTexture, SharedUtils.EImageQuality.HQ, OnTextureDownloaded);
		}
	}
	
	private void OnTextureDownloaded() {
		LoadingMessage(false);
	}
	
	/// <summary>
	/// Points the preview texture and the spin control at the buddy viewer and drops any earlier
	/// card. It then shows the sender's avatar, directly when its data is cached, otherwise after
	/// an avatar request answers on Network.ag.
	/// </summary>
	private void OnBuddyRequestJagSelected() {
		renderTexture.mainTexture = UI_BuddyViewer.instance.renderTextureBuddyCard;
		spinScript.target = UI_BuddyViewer.instance.buddyCardParent;
		
		UI_BuddyViewer.instance.DestroyBuddyCardPlayer();

		if (userInfo == null) {
			userInfo = UserInfo.GetByUserName(_currMessageSenderUserName);
		}
		ActorInfo avInfo = null;
		if (userInfo != null) {
			avInfo = userInfo.CurrentAvInfo;
		}

		if ((avInfo == null) || !avInfo.HasData) {
			AvatarXtHandler.RequestAvatarGet(_currMessageSenderUserName, false);

			// Declared null first so the handler can refer to itself and remove itself.
			MessageHandler callback = null; 
			callback = delegate(IMessage message){
				DictionaryMessage aMessage = message as DictionaryMessage;
				ActorInfo aAvInfo = (ActorInfo)aMessage["avInfo"];

				// Replies for other users are ignored, and the listener stays registered until the
				// current sender's reply arrives.
				if (aAvInfo.userName == _currMessageSenderUserName) {
					avInfo = aAvInfo;
					_currMessageSenderUserName = userInfo.GetUserName(false);

					userNameLabel.text = userInfo.GetUserName();
					// Writes the resolved name into the selected row's message data and label so
					// later lookups use it.
					selectedInboxItem.jagInfo.SenderUserName = userInfo.GetUserName(false);
					selectedInboxItem.jagInfo.UserNameStatus = userInfo.userNameStatus;
					selectedInboxItem.labelMessageFrom.text = userInfo.GetUserName();

					UI_BuddyViewer.instance.Refresh(avInfo,
					                                true, false, false, 
					                                QualityLevel.Medium, QualityLevel.High,
					                                UI_BuddyViewer.SpawnedPlayerTransform.buddyCard,
					                                delegate () {
							// Once the card avatar is spawned, spinning turns it instead of the
							// card parent.
							spinScript.target = UI_BuddyViewer.instance.spawnedBuddyCardAvatar.transform;
						});

					MessageDispatcher.RemoveListener("Network.ag", callback);
				}
			};

			MessageDispatcher.AddListener("Network.ag", callback);
		} else {
			UI_BuddyViewer.instance.Refresh(avInfo,
			                                true, false, false, 
			                                QualityLevel.Medium, QualityLevel.High,
			                                UI_BuddyViewer.SpawnedPlayerTransform.buddyCard,
			                                delegate () {
					spinScript.target = UI_BuddyViewer.instance.spawnedBuddyCardAvatar.transform;
				});
		}
	}
	
	/// <summary>
	/// Leaves the stamp untouched when the row has no stamp texture.
	/// </summary>
	public void UpdateMessageStamp(UI_Inbox_Item inJag) {
		if (inJag.stampTexture != null) {
			stampTexture.mainTexture = inJag.stampTexture;
			stampTexture.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Hides and empties the pane; resetting the ID to -1 disables yes/no, and the empty name label
	/// disables the buddy-card button.
	/// </summary>
	public void ClearMessageWindow() {
		SharedUtils.SetActiveUI(messageWindow, false);
		LoadingMessage(false);
		
		backgroundTexture.mainTexture = null;
		stampTexture.mainTexture = null;
		userNameLabel.text = string.Empty;
		messageTextLabel.text = string.Empty;
		_currMessageSenderUserName = string.Empty;
		_currMessageID = -1;
	}
	
	#endregion
	
	#region UI event handlers
	
	public void BtnClicked_Reply() {
		// Replies are allowed only to buddies; otherwise a localized OK popup is shown.
		if (SharedUtils.IsBuddy(userInfo)) {
			GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_Mail_Compose", delegate(UIWindow window) {
				UI_Window_Mail_Compose uimc = window as UI_Window_Mail_Compose;
				// The compose window opens in a coroutine; the recipient is filled in only if a
				// message is still shown.
				if (uimc && _currMessageSenderUserName != string.Empty) {
					uimc.SetMailComposeInfo(_currMessageSenderUserName);
				}
			}));
		}
		else {
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("20445"), string.Empty, null, null);
		}
	}
	
	/// <summary>
	/// Only sends the request; the row is removed when a Network.ed message reaches OnJagDelete.
	/// </summary>
	public void BtnClicked_DeleteMessage() {
		if (selectedInboxItem != null && selectedInboxItem.jagInfo != null) {
			JagXtHandler.RequestDeleteJag(selectedInboxItem.jagInfo.MessageID);
		}
	}
	
	public void BtnClicked_OpenBuddyCard() {
		UI_BuddyCard uibc = WindowManager.GetWindow("UI_Window_BuddyCard") as UI_BuddyCard;
		
		if (uibc && userNameLabel.text != string.Empty) {
			uibc.Open(false);
			uibc.SetBuddyInfo(_currMessageSenderUserName);
		}
	}
	
	public void BtnClicked_Report() {
		UI_Window_Report.Open(userInfo);
	}
	
	/// <summary>
	/// Answers the buddy request, then dispatches a local Network.ed for this ID so OnJagDelete
	/// removes the row without waiting.
	/// </summary>
	public void BtnClicked_Yes() {
		if (_currMessageID >= 0) {
			JagXtHandler.RequestBuddyJag(_currMessageID, true);
			MessageDispatcher.SendDictionaryMessage("Network.ed", "success", true, "jags", new[]{_currMessageID});
		}
	}
	
	/// <summary>
	/// Same as BtnClicked_Yes, but declines.
	/// </summary>
	public void BtnClicked_No() {
		if (_currMessageID >= 0) {
			JagXtHandler.RequestBuddyJag(_currMessageID, false);
			MessageDispatcher.SendDictionaryMessage("Network.ed", "success", true, "jags", new[]{_currMessageID});
		}
	}

	#endregion

	public void LoadingInbox(bool inBool) {
		SharedUtils.SetActiveUI(loadingInboxGroup, inBool);
	}
	
	public void LoadingMessage(bool inBool) {
		SharedUtils.SetActiveUI(loadingMessageGroup, inBool);
	}
}
