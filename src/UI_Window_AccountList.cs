/*
 * Shows one selectable button per saved account in a table and drives external camera tweens as
 * the window opens and closes. The first opening builds all buttons; later openings and selections
 * only refresh each button's selected and ready-for-login state, unless the account count has
 * changed, which forces a full rebuild. Deleting asks for confirmation, with a second warning for
 * guest accounts. It then removes the account and selects a neighbouring button, or switches the
 * login window to adding an account when only one button existed.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_AccountList : UIWindow
{
	public UI_Btn_AccountSelect	AccountBtnPrefab = null;
	public UI_Window_Account_Login	loginWindow = null;
	private List<UI_Btn_AccountSelect> btnList = new List<UI_Btn_AccountSelect>();

	public GameObject Scroll = null;
	public UITable Table = null;

	/// <summary>
	/// Set after a full build; RefreshList clears it to force a rebuild when the button count no
	/// longer matches the account count.
	/// </summary>
	private bool _listIsBuilt = false;
	
	public GameObject AvatarLabel = null;
	public GameObject AvatarCamera = null;
	
	private List<UITweener> _externalTweeners = null;
	public List<GameObject> ExternalTweenedObjects = null;
	public int ExternalTweenGroup = 0;
	public int ExternalTweenGroupMobile = 0;
	
	
	public override void MStart()
	{
		base.MStart();
	}


		
	protected override void OnOpen ()
	{
		base.OnOpen();

		BuildList();
	}
	
	
	/// <summary>
	/// Keeps tweeners whose tweenGroup equals ExternalTweenGroup on non-phone platforms, or
	/// ExternalTweenGroupMobile on phones. It runs once, so later changes to these fields are not
	/// picked up.
	/// </summary>
	private void InitExtTweeners()
	{
		_externalTweeners = new List<UITweener>();
		for (int i = 0; i < ExternalTweenedObjects.Count; i++)
		{
			UITweener[] tweeners = ExternalTweenedObjects[i].GetComponents<UITweener>();
			for (int ii = 0; ii < tweeners.Length; ii++)
			{
				if (tweeners[ii].tweenGroup == ExternalTweenGroup && !PlatformManager.instance.IsPhone())
				{
					_externalTweeners.Add(tweeners[ii]);
				}
				else if (tweeners[ii].tweenGroup == ExternalTweenGroupMobile && PlatformManager.instance.IsPhone())
				{
					_externalTweeners.Add(tweeners[ii]);
				}
			}
		}
	}
	
	
	
	
	private void BuildList()
	{
		if (!_listIsBuilt)
		{
			// Destroying the old buttons first keeps btnList index-aligned with AccountList, which
			// DeleteAccount relies on.
			if (btnList.Count > 0)
			{
				for (int i = 0; i < btnList.Count; i++)
				{
					Destroy( btnList[i].gameObject );
				}
				btnList.Clear();
			}
				
			List<AccountListItem> accountList = AccountListManager.instance.AccountList;
			for( int i = 0; i < accountList.Count; i++ )
			{
				UI_Btn_AccountSelect newBtn = SharedUtils.Instance(AccountBtnPrefab) as UI_Btn_AccountSelect;
	
				newBtn.transform.parent = Table.transform;
				newBtn.transform.localPosition = SharedUtils.Zero;
				newBtn.transform.localRotation = SharedUtils.Identity;
				newBtn.transform.localScale = new Vector3( 1.4f, 1.4f, 1.4f );
	
				newBtn.Setup( accountList[i], loginWindow );
				btnList.Add( newBtn );
			}
			
			_listIsBuilt = true;
			// Asks the table to lay out the newly parented buttons.
			Table.repositionNow = true;
		}
		else
		{
			RefreshList();
		}
	}
	
	
	private void RefreshList()
	{
		// Only the counts are compared, so a changed account list of the same length keeps the
		// existing buttons.
		if (btnList.Count != AccountListManager.instance.AccountList.Count)
		{
			_listIsBuilt = false;
			BuildList();
			return;
		}
		
		for (int i = 0; i < btnList.Count; i++)
		{
			btnList[i].UpdateIsSelected();
			btnList[i].UpdateIsReadyForLogin();
		}
	}
	
	
	public void BtnClicked_SelectAccount( AccountListItem accountItem )
	{
		RefreshList();
	}
	
	
	
	public void BtnClicked_DeleteAccount( AccountListItem accountItem )
	{
		WindowManager.QueuePopupYesNo(
			LocalizationChartData.GetString("28216"),
			string.Empty,
			delegate( string button )
			{
				if (button == "btn_yes")
				{
					if (accountItem.IsGuest)
					{
						DoGuestDeleteWarning(accountItem);
					}
					else
					{
						DeleteAccount( accountItem );
					}
				}
			},
			LocalizationChartData.GetString("19638"),
			LocalizationChartData.GetString("2561"));
	}
	
	
	private void DoGuestDeleteWarning(AccountListItem accountItem)
	{
		WindowManager.QueuePopupYesNo(
			LocalizationChartData.GetString("21025"),
			LocalizationChartData.GetString("28217"),
			delegate( string button )
			{
				if (button == "btn_yes")
				{
					DeleteAccount( accountItem );
				}
			},
			LocalizationChartData.GetString("2594"),
			LocalizationChartData.GetString("2561"));
			
	}
	
	
	/// <summary>
	/// The manager drops the account first, but btnList still holds its button, so neighbours are
	/// found in the old order. Example: with three buttons and the deleted one at index 2, 2 is not
	/// less than 2, so index 1 is clicked.
	/// </summary>
	private void DeleteAccount( AccountListItem accountItem )
	{
		AccountListManager.instance.RemoveAccountFromList( accountItem.Username );

		if (btnList.Count > 1)
		{
			// are we deleting the active character?
			if (accountItem.Username == loginWindow.SelectedAccount.Username)
			{
				int tempIndex = btnList.IndexOf(btnList.Find(delegate( UI_Btn_AccountSelect button )
				{
					return button.account == accountItem;
				}));

				// Select the same index in the new shifted list, if it exists
				if (tempIndex < btnList.Count-1)
				{
					btnList[tempIndex+1].BtnClicked_AccountButton();
				}
				// Otherwise select the one above it
				else
				{
					btnList[tempIndex-1].BtnClicked_AccountButton();
				}
			}
			else
			{
				RefreshList();
			}
		}
		else
		{
			// With a single button, deleting it leaves no account to select.
			loginWindow.AddAccountSelected(true);
		}
	}

	public override void Close(bool inForceClose = false, bool inAnimate = true)
	{
		// An animated close plays the tweens in reverse, while an instant close snaps them back to
		// their start.
		if(inAnimate)
		{
			DoCameraAnimation(true);
		}
		else
		{
			ResetCameraAnimations();
		}
				
		base.Close(inForceClose, inAnimate);
	}
	
	
	public override void Open( bool force=false )
	{
		DoCameraAnimation();
		
		base.Open(force);
	
	}
	
	private void DoCameraAnimation(bool reversed = false)
	{
		// Gathers the tweeners lazily on the first Open or Close.
		if (_externalTweeners == null)
		{
			InitExtTweeners();
		}
		
		for (int i = 0; i < _externalTweeners.Count; i++)
		{
			if (!reversed)
			{
				_externalTweeners[i].PlayForward();
			}
			else
			{
				_externalTweeners[i].PlayReverse();
			}
		}
	}
	
	public void ResetCameraAnimations()
	{
		// Does nothing until DoCameraAnimation has gathered the tweeners.
		if (_externalTweeners == null)
		{
			return;
		}
		
		for (int i = 0; i < _externalTweeners.Count; i++)
			{
				_externalTweeners[i].ResetToBeginning();
			}
	}
}
