/*
 * Plays the avatar action named by ActionID on the local avatar. It does nothing when no local
 * avatar exists or the ID has no definition.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_PlayerAction : ManagedBehaviour {

	[RootSelector("Action", "AvatarActionChartData")]
	public string ActionID;

	public void PlayerAction() 
	{
		if (Avatar_Local.instance)
		{
			AvatarActionDef act = AvatarActionChartData.GetDefWithDefID(ActionID);
			if (act != null)
			{
				Avatar_Local.instance.PlayerAction(act);
			}
		}
	}
}
