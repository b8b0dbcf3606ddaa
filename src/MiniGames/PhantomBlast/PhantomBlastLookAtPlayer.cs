/*
 * Turns this object each LateUpdate to face the ball found at start. It aims at the ball's
 * horizontal position at this object's own height, so the object turns without tilting up or down.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastLookAtPlayer : ManagedBehaviour
	{
		private PhantomBlastPlayerBall pBall;

		public override void MStart()
		{
			base.MStart();

			pBall = GameObject.FindObjectOfType<PhantomBlastPlayerBall>();
		}

		public void LateUpdate()
		{
			if (!pBall) return;

			Vector3 diff = pBall.transform.position - transform.position;
			diff.x = diff.z = 0;

			transform.LookAt(pBall.transform.position - diff);
		}
	}
}
