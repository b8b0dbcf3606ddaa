/*
 * Gates an action behind a multiplication question: two random numbers and five distinct choice
 * buttons. Depending on the challenge type, a correct pick opens a web page or completes a
 * purchase flow. Open loads the window and then Setup records the type and the invoking window,
 * whose name also steers the URL and failure paths. Each enable makes a new question. Choice items
 * report through SubmitAnswer, which reuses the submit button's handler. A wrong answer queues a
 * popup whose callback closes the challenge.
 */
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_ParentChallenge : UIWindow
{
	public enum EChallengeType
	{
		URL,
		ACCESS
	}

	// Designer configurable.
	public UILabel labelNum1;
	public UILabel labelNum2;
	public UILabel labelAnswer;
	public UILabel labelChallengeReason;

	// Local.
	int _rnd1;
	int _rnd2;
	int _answer;

	public UI_ParentChallengeItem choicePrefab;
	public UIGrid gridChoices;

	EChallengeType _challengeType;
	UIWindow _accessWindow;
	string _accessWindowName;

	/// <summary>
	/// Set in OnOpen and cleared in OnClose, so it is null whenever the window is not open.
	/// </summary>
	private static UI_Window_ParentChallenge _instance = null;
	public static UI_Window_ParentChallenge instance { get { return _instance; } }

	public string Answer
	{
		get
		{
			return labelAnswer.text;
		}
		set
		{
			labelAnswer.text = value;
		}
	}

	/// <summary>
	/// Values already offered in the current question; SpawnChoiceItem uses it to keep the choices
	/// distinct.
	/// </summary>
	List<int> _choiceList = new List<int>();
	public List<int> ChoiceList { get { return _choiceList; } }

	public GameObject groupDisclaimer;
	public GameObject groupLoading;

	public static void Open(EChallengeType inChallengeType, UIWindow inWindow, string inChallengeReason = null)
	{
		// Runs once the bundled window has loaded. The rating popup is closed while the challenge
		// shows, and OnWrongClose reopens it after a wrong answer.
		System.Action<UIWindow> actOpenWindow = delegate (UIWindow window)
		{
			UI_Window_ParentChallenge challenge = WindowManager.GetWindow("UI_Window_ParentChallenge") as UI_Window_ParentChallenge;
			challenge.Setup(inChallengeType, inWindow, inChallengeReason);
			if (inWindow.name == "UI_Popup_RatePlayWild")
			{
				WindowManager.CloseWindow("UI_Popup_RatePlayWild");
			}
		};
		GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_ParentChallenge", actOpenWindow));
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		_instance = this;
	}

	protected override void OnClose()
	{
		base.OnClose();
		_instance = null;
	}

	private void Setup(EChallengeType inChallengeType, UIWindow inWindow, string inChallengeReason)
	{
		_challengeType = inChallengeType;
		_accessWindow = inWindow;			// The window from where it has been invoked.
		_accessWindowName = inWindow.name;	// The name of the window from where it has been invoked.

		if (!string.IsNullOrEmpty(inChallengeReason))
		{
			labelChallengeReason.text = inChallengeReason;
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		// Generate a random multiplication and some results.
		labelAnswer.text = "?";

		_rnd1 = SharedUtils.Randomize(3, 9);
		labelNum1.text = _rnd1.ToString();

		_rnd2 = SharedUtils.Randomize(3, 9);
		labelNum2.text = _rnd2.ToString();

		// Example: 4 and 7 give 28, which SpawnChoices offers first.
		_answer = _rnd1 * _rnd2;
		SpawnChoices();
	}

	private void SpawnChoices()
	{
		_choiceList.Clear();
		SharedUtils.DestroyChildren(gridChoices.transform);

		// The correct answer goes first, then four decoys; Random.Range with ints excludes the
		// upper bound, so decoys are 10 to 98.
		SpawnChoiceItem(_answer);
		for (int i = 0, imax = 5 - 1; i < imax; ++i)
		{
			int randomANum = Random.Range(10, 99);
			SpawnChoiceItem(randomANum);
		}

		gridChoices.Reposition();
	}

	public void SpawnChoiceItem(int inChoice)
	{
		// A value already offered, including the answer, is replaced by a new random 10 to 98
		// value and retried recursively, so the list never holds duplicates.
		if (!_choiceList.Contains(inChoice))
		{
			UI_ParentChallengeItem newChoice = SharedUtils.Instantiate(choicePrefab);
			newChoice.transform.parent = gridChoices.transform;
			newChoice.transform.localPosition = Vector3.zero;
			newChoice.transform.localRotation = Quaternion.identity;
			newChoice.transform.localScale = Vector3.one;

			// Item names are random 0 to 19 values, not the choice value, and can repeat.
			int choiceItemName = Random.Range(0, 20);
			newChoice.name = choiceItemName.ToString();

			newChoice.Setup(this, inChoice.ToString());

			_choiceList.Add(inChoice);
		}
		else
		{
			int randomANum = Random.Range(10, 99);
			SpawnChoiceItem(randomANum);
		}
	}

	//------------------------------------------------------------------------
	// COMMANDS
	//------------------------------------------------------------------------
	public void BtnClicked_SubmitAnswer()
	{
		bool bChallengeOK = false;

		int iAnswer;
		// The label starts as "?", which fails TryParse, so submitting before any choice counts as
		// wrong.
		if (int.TryParse(Answer, out iAnswer) && iAnswer == _answer)
		{
			bChallengeOK = true;

			switch (_challengeType)
			{
				case EChallengeType.URL:
					// Open a browser.
					string URL = URLChartData.GetUrlForCurrTierWithDefID("20302");

					// Include the language code if available.
					URL += "?lang=" + LocalizationChartData.GetCurrentLanguageAbbreviation();

					// Checks if URL needs to open LoyalTrack
					if (_accessWindowName == "UI_Popup_RatePlayWild")
					{
						// Stores the date as an int in a user var before opening a second chart
						// URL. If that URL is empty, only an error is logged and no page opens.
						UserInfo.Me.SetUserVar("28308", SharedUtils.DateToInt());
						string loyalTrackUrl = null;
						loyalTrackUrl = URLChartData.GetUrlForCurrTierWithDefID("28277");

						if (string.IsNullOrEmpty(loyalTrackUrl))
						{
							Dbg.LogError("URL IS NULL OR EMPTY");
						}
						else
						{
							Application.OpenURL(loyalTrackUrl);
							WindowManager.CloseWindow("UI_Popup_RatePlayWild");
						}
					}
					else
					{
						Application.OpenURL(URL);
					}
					break;
				case EChallengeType.ACCESS:
					// Activate access.
					UI_Window_IAP_Details actWindow = _accessWindow as UI_Window_IAP_Details;
					if (actWindow != null)
					{
						UI_Window_IAP.instance.windowIAPDetails.ParentChallengeSuccess_Purchase();
					}
					break;
			}

			// Success: the loading overlay turns on, star particles play, then the challenge
			// closes.
			Loading(true);
			UI_Popup_Particles.Open(UI_Popup_Particles.Style.Stars);
			Close();
		}

		if (!bChallengeOK)
		{
			string strTitle = LocalizationChartData.GetString("20930");
			string strMessage = LocalizationChartData.GetString("20931");
			// OnWrongClose runs when this popup is dismissed.
			WindowManager.QueuePopupOK(strMessage, strTitle, OnWrongClose);
		}
	}

	public void BtnClicked_Close()
	{
		switch (_challengeType)
		{
			case EChallengeType.URL:
				// Simply close the window.
				break;
			case EChallengeType.ACCESS:
				// Close the window on hold.
				if (_accessWindow != null)
				{
					// For access challenges the invoking window is closed too, forced and without
					// animation, so backing out also leaves that window.
					_accessWindow.Close(true, false);
				}
				else
				{
					Dbg.LogError("_accessWindow is NULL");
				}
				break;
		}

		Close();
	}

	// Submit the answer.
	public void SubmitAnswer(string inAnswer)
	{
		labelAnswer.text = inAnswer;
		// Answer writes the same label, so the value reaches BtnClicked_SubmitAnswer through
		// labelAnswer.text.
		Answer = inAnswer;
		this.BtnClicked_SubmitAnswer();
	}

	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	private void OnWrongClose(string inMessage)
	{
		// The rating popup was closed in Open, so it is reopened here, behind the HUD loading
		// indicator, before the challenge closes.
		if (_accessWindowName == "UI_Popup_RatePlayWild")
		{
			UI_HUD.instance.Loading(true);
			WindowManager.OpenWindow("UI_Popup_RatePlayWild", OnRatePlayWildWindowDownloaded);
		}

		BtnClicked_Close();
	}

	private void OnRatePlayWildWindowDownloaded(UIWindow inWindow)
	{
		UI_HUD.instance.Loading(false);

		UI_Popup_RatePlayWild popup = inWindow as UI_Popup_RatePlayWild;
		if (popup != null)
		{
			// URL challenges set the reopened popup to its rating request; access challenges set
			// it to the feedback request.
			if (_challengeType == EChallengeType.URL)
			{
				popup.SetMode(UI_Popup_RatePlayWild.Mode.RequestRate);
			}
			else if (_challengeType == EChallengeType.ACCESS)
			{
				popup.SetMode(UI_Popup_RatePlayWild.Mode.RequestFeedback);
			}
		}
	}
}
