/*
 * Puts two object lists in a starting state on MStart, m_startOnObjects active and
 * m_startOffObjects inactive; ToggleGameObjects then flips each object's own active flag in both
 * lists. Null arrays are skipped.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_ToggleGameObects : ManagedBehaviour
{
	public GameObject[] m_startOnObjects;
	public GameObject[] m_startOffObjects;
	
	public override void MStart()
	{
		base.MStart();
		if(m_startOnObjects != null)
		{
			for(int i = 0; i <= m_startOnObjects.Length-1; i ++)
			{
				m_startOnObjects[i].SetActive(true);	
			}
		}
		if(m_startOffObjects != null)
		{
			for(int i = 0; i <= m_startOffObjects.Length-1; i ++)
			{
				m_startOffObjects[i].SetActive(false);	
			}
		}
	}
	
	public void ToggleGameObjects(){
		if(m_startOnObjects != null)
		{
			for(int i = 0; i <= m_startOnObjects.Length-1; i ++)
			{
				// Uses activeSelf, the object's own flag, so an object under an inactive parent
				// still flips.
				if(m_startOnObjects[i].activeSelf)
				{
					m_startOnObjects[i].SetActive(false);	
				}else{
					m_startOnObjects[i].SetActive(true);
				}
			}
		}
		if(m_startOffObjects != null)
		{
			for(int i = 0; i <= m_startOffObjects.Length-1; i ++)
			{
				// Logs once per object in the off list.
				Dbg.Log("OBJECT TOGGLE");
				if(m_startOffObjects[i].activeSelf)
				{
					m_startOffObjects[i].SetActive(false);	
				}else{
					m_startOffObjects[i].SetActive(true);
				}
			}
		}
	}
}
