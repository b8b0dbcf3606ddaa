/*
 * Each frame, turns every object in m_objects on while the local avatar is within m_distance of
 * this object and off when it is farther away. For example, with m_distance 5, an avatar exactly 5
 * units away keeps them active.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_InteractiveObject : ManagedBehaviour
{
	public Transform m_player;
	public float m_distance;
	public GameObject[] m_objects;
	
	public override void MUpdate()
	{
		base.MUpdate();

		// Without a local avatar, the objects keep whatever state they last had.
		if(Avatar_Local.instance == null)
		{
			return;
		}
		
		float lDistance = Vector3.Distance(Avatar_Local.instance.transform.position, base.transform.position);

		foreach(GameObject lObject in m_objects)
			lObject.SetActive (lDistance <= m_distance);

	}
}
