/*
 * Lets the player lock or unlock their den through UI_DenCustomize, with a toggle that decides
 * whether non-buddies are removed when locking.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_LockDen : UIWindow 
{
	public GameObject removeBuddiesOn;
	public GameObject removeBuddiesOff;
    public bool lockWindow = true;

    /// <summary>
    /// Passed to LockDen. When lockWindow is set, each open resets it to true and shows the
    /// matching on/off objects.
    /// </summary>
    bool kickNonBuddies = true;

    protected override void OnOpen()
    {
        base.OnOpen();

        if (lockWindow)
            BtnClickedToggleRemoveNonBuddiesOn();
    }

    public void BtnClickedLockDen()
    {
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.LockDen(kickNonBuddies);
			Close();
		}

    }

    public void BtnClickedUnlockDen()
    {
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.UnlockDen();
			Close();
		}
    }

    public void BtnClickedToggleRemoveNonBuddiesOn()
    {
        kickNonBuddies = true;

        removeBuddiesOn.SetActive(true);
        removeBuddiesOff.SetActive(false);
    }

    public void BtnClickedToggleRemoveNonBuddiesOff()
    {
        kickNonBuddies = false;

        removeBuddiesOn.SetActive(false);
        removeBuddiesOff.SetActive(true);
    }
}
