/*
 * Holds one received jag: its ID, sender details, card and stamp image def IDs, read flag and
 * text. The constructor fixes most values; sender name, read flag, text, name status and language
 * stay settable. Text in a language other than the local account's is replaced by
 * JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY. The text then goes through
 * BubbleChat.GetJagStringFromString, the same steps JagManager.OnJagUpdate applies to new text.
 */
using System;

[Serializable]
public class JagInfo
{
	public enum JagMessageType
	{
		BUBBLE 	= 1,
		SAFE	= 2
	}

	public enum JagType
	{
		STANDARD	= 0,
		BUDDY		= 2		// 1 is reserved for JagMessageType.BUBBLE
	}
	
	public enum JagSenderType
	{
		USER		= 0,
		VOICE		= 1,
		REDEMPTION	= 2
	}
		
	public int MessageID { get; private set; }
	public string SenderUserName { get; set; }
	public string CardImageDefId { get; private set; }
	public string StampImageDefId { get; private set; }

	public bool IsRead { get; set; }
	public string MessageText { get; set; }

	public JagType Type { get; private set; }
	public AccountType SenderAccountType { get; private set; }
	public int SenderNameBarData { get; private set; }
	public JagSenderType SenderType { get; private set; }

	public UserNameStatus UserNameStatus { get; set; }
	public LanguageId Language { get; set; }

	public JagInfo(int inMessageID, string inSenderUserName, string inCardImageDefId, string inStampImageDefId, bool inIsRead, string inMessageText, JagType inType, AccountType inSenderAccountType, int inSenderNameBarData, JagSenderType inSenderType, UserNameStatus inUserNameStatus, LanguageId inLanguage)
	{
		MessageID = inMessageID;
		SenderUserName = inSenderUserName;
		CardImageDefId = inCardImageDefId;
		StampImageDefId = inStampImageDefId;
		IsRead = inIsRead;
		Type = inType;
		SenderAccountType = inSenderAccountType;
		SenderNameBarData = inSenderNameBarData;
		SenderType = inSenderType;
		UserNameStatus = inUserNameStatus;
		Language = inLanguage;

		// For example, a jag whose language differs from the account's stores the default entry's
		// converted text instead of what the sender wrote.
		if (inLanguage != UserInfo.Me.AccountLanguageId)
		{
			inMessageText = JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY;
		}
		
		MessageText = BubbleChat.GetJagStringFromString(inMessageText);
	}
}
