/*
 * Decides which windows to show after login and shows queued windows one at a time. Init
 * subscribes to messages; the first-world-init message starts a coroutine that waits for the
 * loading window, then queues windows based on user vars, chart values and local saves. Pushed
 * gifts join the same queue. QueueWindow, OpenQueuedWindow and OnQueuedWindowClosed share
 * _queuedWindowIds and _currentWindow: the head id stays queued until its window opens, and each
 * close starts the next after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class GameUIManager : SingletonManagerBase<GameUIManager> 
{
	private UI_Window_Upsell.ECreateAccountFocus CreateAccountfocus;
	private Queue<string> _queuedWindowIds = new Queue<string>();
	private UIWindow _currentWindow;
	/// <summary>
	/// True when the locally saved journal version equals the chart's latest version string.
	/// </summary>
	public bool SeenLatestJournal
	{
		get
		{
			string latestVersion = GlobalChartData.GetStringWithDefID("2919", string.Empty);
			string seenVersion = (string)LocalSaveManager.GetString("JamaaJournalVersion");

			return latestVersion == seenVersion;
		}
	}

	public override IEnumerator Init()
	{
		MessageDispatcher.AddListener("FirstWorldInit", OnFirstWorldInit);
		MessageDispatcher.AddListener("Network.fd", OnDisciplined);
		MessageDispatcher.AddListener("Nework.gp", OnGiftPush);
		yield break;
	}

	private void OnFirstWorldInit( IMessage inMsg ) 
	{
		GCR.instance.StartCoroutine( FirstInitFlow() );
	}

	private IEnumerator FirstInitFlow()
	{
		// Waits while the loading window is open or closing, then a further half second.
		while(UI_Window_Loading.instance != null && (UI_Window_Loading.instance.IsOpen || UI_Window_Loading.instance.IsClosing))
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

		if(UserInfo.Me.IsGuest)
		{
			CreateAccountfocus = UI_Window_Upsell.ECreateAccountFocus.JOURNAL;
			WindowManager.LoadBundledWindow("UI_Window_Upsell", OnUpsellWindowDownloaded);
		}
		else
		{
			ShowJamaaJournalIfNewVersion();
			
			// Stores the day of the month; on the first run the key is only written, and
			// afterwards the popup is queued when days remain and the stored day differs, e.g.
			// stored 14 and today 15.
			if(LocalSaveManager.HasKey("ExpirationPopupDate"))
			{
				int popupDate = LocalSaveManager.GetInt("ExpirationPopupDate");
				if(UserInfo.Me.AccountExpirationDaysLeft > 0)
				{
					if(popupDate != System.DateTime.Today.Day)
					{
						QueueWindow("UI_Window_ParentPermission");
					}
				}
				LocalSaveManager.SetInt("ExpirationPopupDate", System.DateTime.Today.Day);
			}
			else
			{
				LocalSaveManager.SetInt("ExpirationPopupDate", System.DateTime.Today.Day);
			}
			
			
			// Shown once: the flag is deleted right after the reward window is queued.
			bool justRegistered = LocalSaveManager.GetBool("JustRegistered", false);
			if(justRegistered)
			{
				QueueWindow("UI_Window_Account_Register_Reward");
				LocalSaveManager.DeleteKey("JustRegistered");
			}
		}

		// Each gift is handed to UI_Popup_Gift first, and the popup window is queued once for all
		// of them.
		if(UserInfo.Me.gifts.Count > 0)
		{
			foreach(GiftInfo gift in UserInfo.Me.gifts.Values)
			{
				UI_Popup_Gift.Enqueue(gift);
			}

			QueueWindow("UI_Popup_Gift");
		}

		ShowWhatNextWindowIfNeverSeen();

		ShowDailyGiftIfAvailable();

		ShowRatePlayWildPopup();

	    	// Preload inventory windows, for speed.
		MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryMenuOpened", "message", "den" ));
		MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryMenuOpened", "message", "denItem" ));
		MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryMenuOpened", "message", "avatarAccessory" ));
	}

	private void ShowLoreIntroIfNeverSeen()
	{
		
		if(!NetworkManager.IsFakeServerMode && !UserInfo.Me.GetUserVarBit("20515", 3))
		{
			QueueWindow("UI_Popup_Lore_Introduction");
		}
	}

	private void ShowIAPNotificationIfNeverSeen()
	{
		if(!NetworkManager.IsFakeServerMode && !UserInfo.Me.GetUserVarBit("20515", 5))
		{
			QueueWindow("UI_Popup_IAPNotification");
		}
	}

	private void ShowJamaaJournalIfNewVersion()
	{
		// With the editor flag set, the saved version is cleared so the journal counts as unseen.
		if(GlobalSettingsManager.instance.showNewsPageInEditor == true)
		{
			LocalSaveManager.SetString("JamaaJournalVersion", string.Empty);
		}

		if(SeenLatestJournal == false)
		{
			// The latest version is saved before queuing, so the journal shows once per new
			// version.
			GlobalSettingsManager.instance.showNewsPageInEditor = false;
			string latestVersion = GlobalChartData.GetStringWithDefID("2919", string.Empty);
			LocalSaveManager.SetString("JamaaJournalVersion", latestVersion);
			ShowJamaaJournal();
		}
	}

	public void ShowJamaaJournal()
	{
		QueueWindow("UI_Window_WebView");
	}



	private void OnUpsellWindowDownloaded(UIWindow inWindow)
	{
		UI_Window_Upsell upsell = inWindow as UI_Window_Upsell;
		if(upsell != null)
		{
			GCR.instance.StartCoroutine(upsell.Setup(UI_Window_Upsell.ETYPE.CREATEACCOUNT, CreateAccountfocus));
		}
			
		QueueWindow(inWindow.name);
		
	}

	private void ShowDailyGiftIfAvailable()
	{
		bool allowLoginWindows = UserInfo.Me.GetUserVarBit("20515", 6);
		if(allowLoginWindows)
		{
			CalendarDef calDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID("27684", true);
			ListDef dailyGiftContainer = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("27651", true);

			DailyGiftDef dailyGiftDef = null;
			
			
			// No break, so if several defs report IsToday the last one in the list is used.
			for(int dayNdx = 0; dayNdx < dailyGiftContainer.refs.Count; dayNdx++)
			{
				DailyGiftDef dayGiftDef = ChartDataObject<DailyGiftDef, DailyGiftChartData>.GetDefWithDefID(dailyGiftContainer.refs[dayNdx], true);
				if(dayGiftDef.IsToday)
				{
					dailyGiftDef = dayGiftDef;
				}
			}

			if(calDef.isAvailable && dailyGiftDef != null)
			{
				if(!UserInfo.Me.HasRedeemedDailyGift(dailyGiftDef))
				{
					QueueWindow("UI_Window_DailyGifts");
				}
			}
		}

	}

	private void ShowRatePlayWildPopup()
	{
		int appRateStatus = UserInfo.Me.GetUserVar("28308");
		// Eligible while the user var is below the chart limit. E.g. launch count 5 and frequency
		// 10 queue the popup at logins 5, 15, 25 and so on.
		bool sendRateRequest = appRateStatus < GlobalChartData.GetIntWithDefID("28307", 0);
		if(sendRateRequest)
		{
			int appRateLaunchCount = GlobalChartData.GetIntWithDefID("28305", 0);
			int appRateFrequency = GlobalChartData.GetIntWithDefID("28287", 0);

			bool initialRateCondition = UserInfo.Me.NumLogins == appRateLaunchCount;
			if(initialRateCondition)
			{
				Dbg.Log("INITIAL RATE POPUP");
				QueueWindow("UI_Popup_RatePlayWild");
			}
			else
			{
				bool secondRateCondition = UserInfo.Me.NumLogins > appRateLaunchCount && (UserInfo.Me.NumLogins - appRateLaunchCount) % appRateFrequency == 0;
				if(secondRateCondition)
				{
					Dbg.Log("SUBSEQUENT RATE POPUP");
					QueueWindow("UI_Popup_RatePlayWild");
				}
			}
		}
	}

	private void ShowWhatNextWindowIfNeverSeen()
	{
		// Acts only while bit 6 of user var 20515 is clear; ShowDailyGiftIfAvailable needs that
		// same bit set.
		bool allowLoginWindows = UserInfo.Me.GetUserVarBit("20515", 6);
		if(!allowLoginWindows)
		{
			int whatNextServerVar = UserInfo.Me.GetUserVar("27872");
			// A nonzero var queues the popup once and resets the var to 0; a zero var sets bit 6
			// instead.
			if(whatNextServerVar != 0)
			{	
				QueueWindow("UI_Popup_WhatNext");
				UserVarHandler.SetUserVar("27872", 0);
			}
			else
			{
				UserInfo.Me.SetUserVar("20515",6,true,false);
			}
		}
	}

	private void OnDisciplined( IMessage inMsg )
	{
		
	}

	private void OnGiftPush(IMessage inMsg)
	{
		DataMessage dataMessage = (DataMessage)inMsg;
		GiftInfo[] giftsPushed = (GiftInfo[])dataMessage.data;
		
		// Each pushed gift goes to the popup's queue, and the window is queued only when at least
		// one arrived.
		for(int giftNdx = 0; giftNdx < giftsPushed.Length; giftNdx++)
		{
			UI_Popup_Gift.Enqueue(giftsPushed[giftNdx]);
		}

		if(giftsPushed.Length > 0)
		{
			QueueWindow("UI_Popup_Gift");
		}
	}
	
	public void QueueWindow(string id)
	{
		_queuedWindowIds.Enqueue(id);

		// Opens at once only when nothing is shown and this id is the only one queued; while a
		// window is still loading its id stays queued, so a second call sees two ids and waits.
		if(_currentWindow == null && _queuedWindowIds.Count <= 1)
		{
			OpenQueuedWindow();
		}
	}
	
	private void OnQueuedWindowClosed(UIWindow window)
	{
		window.OnCloseCompleteEvent.RemoveListener(OnQueuedWindowClosed);

		// _currentWindow keeps pointing at the closed window during the 0.1 second wait, which
		// stops QueueWindow from opening another window meanwhile.
		if(_queuedWindowIds.Count > 0)
		{
			GCR.instance.StartCoroutine(WaitToOpenQueuedWindow());
		}
		else
		{
			_currentWindow = null;
		}
	}
	
	private IEnumerator WaitToOpenQueuedWindow()
	{
		yield return new WaitForSeconds(0.1f);
		OpenQueuedWindow();
	}
	
	private void OpenQueuedWindow()
	{
		// Peek rather than Dequeue, so the id counts as pending until the callback confirms the
		// window opened.
		string nextWindowId = (string)_queuedWindowIds.Peek();
		WindowManager.OpenWindow(nextWindowId, (window) => {
			
			_queuedWindowIds.Dequeue();
			
			_currentWindow = window;
			window.OnCloseCompleteEvent.AddListener(OnQueuedWindowClosed);
		});
	}
}
