/*
 * Rebuilds a grid of party buttons from PartyManager when the window opens and destroys them when
 * it is disabled. UpdateButtons clears the existing buttons, refreshes the party list, then
 * creates one button per party.
 */
using UnityEngine;
using FENSANOR.NGUI;

// Displays the Party Packs as a list of buttons.
public class UI_Window_Parties : UIWindow
{
	public UIGrid partyButtonParent;
	public UI_Btn_Party prefabPartyButtonTemp;

	protected override void OnOpen()
	{
		base.OnOpen();

		UpdateButtons();
		UI_HUD.instance.Loading(false);
	}

	public void UpdateButtons()
	{
		// Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
		// during the loop and every child is visited.
		for (int child = 0; child < partyButtonParent.transform.childCount; ++child)
		{
			Transform createdTransform = partyButtonParent.transform.GetChild(child);
			Destroy(createdTransform.gameObject);
		}

		// No Party Manager.
		if (SingletonManagerBase<PartyManager>.instance == null)
		{
			// Without a PartyManager the grid stays empty.
			return;
		}

		SingletonManagerBase<PartyManager>.instance.UpdateParties();

		for (int i = 0; i < SingletonManagerBase<PartyManager>.instance.parties.Count; i++)
		{
			PartyManager.PartyInfo actPartyInfo = SingletonManagerBase<PartyManager>.instance.parties[i];
			UI_Btn_Party actPartyBtn = SharedUtils.Instance(prefabPartyButtonTemp) as UI_Btn_Party;
			actPartyBtn.transform.parent = partyButtonParent.transform;
			actPartyBtn.transform.localPosition = Vector3.zero;
			actPartyBtn.transform.localRotation = Quaternion.identity;
			actPartyBtn.transform.localScale = Vector3.one;
			// Buttons are named by index; both branches give "0" for the first.
			if(i == 0){
				actPartyBtn.gameObject.name = "0";
			}else{
				actPartyBtn.gameObject.name = i.ToString();
			}
			actPartyBtn.Setup(actPartyInfo);
		}
		
		// The grid lays the buttons out on its next update, after all of them exist.
		partyButtonParent.repositionNow = true;
		
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		// Destroy all party spawned party buttons.
		for (int child = 0; child < partyButtonParent.transform.childCount; ++child)
		{
			Transform createdTransform = partyButtonParent.transform.GetChild(child);
			Destroy(createdTransform.gameObject);
		}
	}

}
