/*
 * Sends OnClick to every script on the assigned object, as if it were clicked.
 */
using UnityEngine;

[ManagedBehaviourManager( "WindowManager" )]
public class UI_SimulateClick : ManagedBehaviour
{
    public GameObject m_gameObect;

	public void Click()
    {
        m_gameObect.SendMessage( "OnClick" );
	}
}
