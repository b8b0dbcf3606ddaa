/*
 * Keeps the client's cache of jags keyed by message ID, fed by network replies. A list reply
 * replaces the whole cache and broadcasts "OnJagList". Pushes add one jag, while read, delete and
 * update replies change cached entries. Connection loss and core reset empty the cache and set
 * JagXtHandler.HasRequestedJagList to false. Send replies change only the compose window.
 */
using System.Collections.Generic;

public class JagManager : SingletonManagerBase<JagManager>
{
	private Dictionary<int, JagInfo> _jagsByID = new Dictionary<int, JagInfo>();
	
	public JagManager()
	{
	}
	
	/// <summary>
	/// This is a live view of the dictionary, not a copy. It follows later changes, and changing
	/// the cache while enumerating it throws.
	/// </summary>
	public ICollection<JagInfo> JagList { get { return _jagsByID.Values; } }
	
	/// <summary>
	/// Returns null when no jag with that ID is cached.
	/// </summary>
	public JagInfo GetJagByID(int inID)
	{
		JagInfo lMessage;
		
		_jagsByID.TryGetValue(inID, out lMessage);
	
		return lMessage;
	}

	public override void MStart()
	{
		base.MStart();
		
		MessageDispatcher.AddListener("Network.el", OnJagList);
		MessageDispatcher.AddListener("Network.er", OnJagRead);
		MessageDispatcher.AddListener("Network.ed", OnJagDelete);
		MessageDispatcher.AddListener("Network.es", OnJagSend);
		MessageDispatcher.AddListener("Network.ep", OnJagPush);
		MessageDispatcher.AddListener("Network.eu", OnJagUpdate);
		MessageDispatcher.AddListener("Network.OnSfsConnectionLost", OnConnectionLost);
		MessageDispatcher.AddListener("CoreReset", OnConnectionLost);
	}
	
	private void OnConnectionLost(IMessage inMsg)
	{
		_jagsByID.Clear();
		
		JagXtHandler.HasRequestedJagList = false;
	}
	
	private void OnJagList(IMessage inMsg)
	{
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;
		
		JagInfo[] lJagInfos = (JagInfo[]) lDictMsg["jags"];
		
		// Clearing first drops jags missing from the new list. Two entries with the same MessageID
		// make Add throw.
		_jagsByID.Clear();
		
		for (int i = 0; i < lJagInfos.Length; i++)
		{
			_jagsByID.Add(lJagInfos[i].MessageID, lJagInfos[i]);
		}	
			
		MessageDispatcher.SendDictionaryMessage("OnJagList");
	}
	
	private void OnJagRead(IMessage inMsg)
	{
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;

		// The read flag changes only on success.
		if ((bool)lDictMsg["success"])
		{
			JagInfo lJag = GetJagByID((int)lDictMsg["id"]);
			
			lJag.IsRead = true;
		}
	}
	
	private void OnJagDelete(IMessage inMsg)
	{
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;
		
		bool lIsSuccess = (bool)lDictMsg["success"];
		int[] lDeletedJagIds = (int[]) lDictMsg["jags"];
		
		if (lIsSuccess)
		{
			// Remove ignores IDs that are not cached.
			for (int i = 0; i < lDeletedJagIds.Length; i++)
			{
				_jagsByID.Remove(lDeletedJagIds[i]);	
			}
		}
		else
		{
			// On failure nothing is removed and a localized popup is queued instead.
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("2672"), string.Empty);
		}
	}
	
	private void OnJagSend(IMessage inMsg)
	{	
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;
		
		UI_Window_Mail_Compose lComposeWindow = WindowManager.GetWindow("UI_Window_Mail_Compose") as UI_Window_Mail_Compose;
		
		// Replies are ignored unless the compose window is open. Loading(true) runs on success and
		// failure alike, and only success queues the send animation with the recipient's name.
		if (lComposeWindow.IsOpen)
		{
			lComposeWindow.Loading(true);
			
			if ((bool)lDictMsg["success"])
			{
				WindowManager.QueuePopupSendAnim(string.Format(LocalizationChartData.GetString("18669"), lComposeWindow.Username), null, null, null, "jag");
			}
		}
	}
	
	private void OnJagPush(IMessage inMsg)
	{
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;
		
		JagInfo lJag = (JagInfo) lDictMsg["jags"];
		
		// Add throws if a jag with this ID is already cached.
		_jagsByID.Add(lJag.MessageID, lJag);
	}
	
	private void OnJagUpdate(IMessage inMsg)
	{
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;
		
		int lMessageID = (int)lDictMsg["id"];
		string lMessageText = (string)lDictMsg["message"];
		
		JagInfo lJagInfo = null;
		_jagsByID.TryGetValue(lMessageID, out lJagInfo);
		
		// Updates for cards not in the cache are ignored. The new text is checked and converted as
		// the card's own text was when it came.
		if(lJagInfo != null)
		{
			if (lJagInfo.Language != UserInfo.Me.AccountLanguageId)
			{
				lMessageText = JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY;
			}
			lJagInfo.MessageText = BubbleChat.GetJagStringFromString(lMessageText);
		}
	}
}
