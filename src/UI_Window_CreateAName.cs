/*
 * Builds an avatar name from three UI_SelectName selectors and hands it to the OnNameSelected
 * callback. Opening the window closes the currency popup, picks which of the purchase or play
 * buttons to show from the avatar creation window's mode, and hides that window's UI. Once the
 * open completes, it either randomizes all three selectors after 0.5 seconds or shows the name
 * they already hold. OK closes the avatar switch window, calls the callback with the full name and
 * three localized IDs, and closes; Back closes the related windows and restores the creation
 * window.
 */
using System;
using UnityEngine;
using FENSANOR;

public class UI_Window_CreateAName : FENSANOR.NGUI.UIWindow
{
    #region Vars
    public static UI_Window_CreateAName instance;
    public NameGeneratorSelectors nameGenerator;
    public string generatedName;
    public UILabel labelGeneratedName;
    #endregion Vars

    [Serializable]
    public class NameGeneratorSelectors
    {
        public UI_SelectName nameSelector01;
        public UI_SelectName nameSelector02;
        public UI_SelectName nameSelector03;
    }

    /// <summary>
    /// Receives the generated display name followed by the three selectors' localized IDs.
    /// </summary>
    public Action<string, string, string, string> OnNameSelected;

    public UIButton buttonPurchase;
    public UIButton buttonPlay;
    public GameObject groupInitialLoading;

    /// <summary>
    /// Cleared by RandomizeName and set again by OK, so reopening after Back keeps the earlier
    /// selection instead of randomizing.
    /// </summary>
    public bool randomizeOnEnable = true;
    #region Loading and Logging
    protected override void OnOpen()
    {
        base.OnOpen();
        instance = this;
        WindowManager.CloseWindow("UI_Popup_Currency");
        if (UI_Window_AvatarCreate.instance != null)
        {
            // Purchase mode shows the purchase button and AccountCreation shows the play button;
            // any other mode shows neither.
            SharedUtils.SetActiveUI(buttonPurchase.gameObject, UI_Window_AvatarCreate.instance.selectionMode.mode == UI_Window_AvatarCreate.SelectionMode.Mode.Purchase);
            SharedUtils.SetActiveUI(buttonPlay.gameObject, UI_Window_AvatarCreate.instance.selectionMode.mode == UI_Window_AvatarCreate.SelectionMode.Mode.AccountCreation);
            UI_Window_AvatarCreate.instance.HideUI(true);
        }

        if(UI_Window_Account_Register.instance != null)
        {
            UI_Window_Account_Register.instance.Close();
        }

    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
        if (randomizeOnEnable)
        {
            // "..." stays in the label until the delayed RandomizeName runs.
            labelGeneratedName.text = "...";
            Invoke("RandomizeName", 0.5f);
        }
        else
        {
            UpdateName();
            SharedUtils.SetActiveUI(groupInitialLoading, false);
        }
        buttonPlay.isEnabled = true;
        buttonPurchase.isEnabled = true;
    }

    protected override void OnClose()
    {
        base.OnClose();

        if (UI_Window_Account_Register.instance != null)
        {
            UI_Window_Account_Register.instance.Close();
        }
    }
    #endregion Loading and Logging

    public override void MUpdate()
    {
        base.MUpdate();
    }

    public void UpdateThirdBarrelLabelsWithGender(bool inFemale)
    {
        nameGenerator.nameSelector03.UpdateLabelsWithGender(inFemale);
        UpdateName();
    }

    public void UpdateName()
    {
        // Ignored while the initial loading group is active; RandomizeName deactivates that group
        // before it picks names.
        if (!groupInitialLoading.activeSelf)
        {
            // There is no space between the second and third parts, so selections "A", "B" and "C"
            // give "A BC".
            generatedName = nameGenerator.nameSelector01.selectedName + " " + nameGenerator.nameSelector02.selectedName + nameGenerator.nameSelector03.selectedName;

            labelGeneratedName.text = generatedName;

            UIUtils.PlayTweenGroup(gameObject, 8, true, true, -1f, false, -1f, -1f);

            AudioManager.instance.PlaySound("17911");
        }
    }

    public void RandomizeName()
    {
        SharedUtils.SetActiveUI(groupInitialLoading, false);
        nameGenerator.nameSelector01.SelectRandomName();
        nameGenerator.nameSelector02.SelectRandomName();
        nameGenerator.nameSelector03.SelectRandomName();
        AudioManager.instance.PlaySound("17912");
        randomizeOnEnable = false;
    }

    public void BtnClicked_OK()
    {
        buttonPlay.isEnabled = false;
        buttonPurchase.isEnabled = false;
        Dbg.Log("CreateAName.OK");
        if (UI_Window_AvatarSwitch.instance != null)
        {
            WindowManager.CloseWindow("UI_Window_AvatarSwitch");
        }
        if (OnNameSelected != null)
        {
            Dbg.Log(" - callback");
            string first = nameGenerator.nameSelector01.LocalizedID;
            // When the current language is reversed, the second and third IDs are swapped, so
            // selector 03's ID is passed second.
            string second =  AvatarNameUtils.IsCurrentLanguageReversed() ? nameGenerator.nameSelector03.LocalizedID : nameGenerator.nameSelector02.LocalizedID;
            string third = AvatarNameUtils.IsCurrentLanguageReversed() ? nameGenerator.nameSelector02.LocalizedID : nameGenerator.nameSelector03.LocalizedID;
            OnNameSelected(generatedName, first, second, third);
        }
        // Re-arms randomizing, so the next opening starts with a fresh random name.
        randomizeOnEnable = true;
        Close();
    }

    /// <summary>
    /// Closes this window and the username window, tweens the creation window's login in, and
    /// reopens the currency popup in Purchase mode, because OnOpen closed it. It then closes the
    /// parent email and username windows and clears their static instances before showing the
    /// creation window's UI again.
    /// </summary>
    public void BtnClicked_Back()
    {
        Close();
        UI_Window_AvatarCreate.instance.TweenLogInOut(true);
        WindowManager.CloseWindow("UI_Window_CreateUsername");
        if(UI_Window_AvatarCreate.instance.selectionMode.mode == UI_Window_AvatarCreate.SelectionMode.Mode.Purchase)
        {
            WindowManager.OpenWindow("UI_Popup_Currency");
        }

        if (UI_Window_ParentEmail.instance != null)
        {
            UI_Window_ParentEmail.instance.Close();
            UI_Window_ParentEmail.instance = null;
        }

        if (UI_Window_CreateUsername.instance != null)
        {
            UI_Window_CreateUsername.instance.Close();
            UI_Window_CreateUsername.instance = null;
        }

        if (UI_Window_AvatarCreate.instance != null)
        {
            UI_Window_AvatarCreate.instance.HideUI(false);
        }
    }
}
