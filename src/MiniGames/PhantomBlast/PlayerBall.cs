/*
 * Wraps the ball's Rigidbody. It reports the ball's speed, which is zero without a body. It caps
 * that speed on each physics step and switches kinematic mode, and it raises onLevelFinish on
 * entering a trigger tagged Finish.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PlayerBall : MonoBehaviour 
	{

		public UnityEngine.Events.UnityEvent onLevelFinish;
		
		private Rigidbody rb;
		
		// returns the speed of the ball in meters/second
		public float Speed
		{
			get
			{
				if(rb) return rb.velocity.magnitude;
				return 0f;
			}
		}
		
		public float maxSpeed = 50f;
		
		public float maxAngularVelocity = 1000f;

		void Start()
		{
			rb = GetComponent<Rigidbody>();
		}
		
		void FixedUpdate()
		{
			if( rb )
			{
				// Comparing squares avoids a square root. A velocity of length 60 with maxSpeed 50
				// is rescaled to length 50 and keeps its direction.
				if(rb.velocity.sqrMagnitude > maxSpeed*maxSpeed) 
				{
					rb.velocity = rb.velocity.normalized*maxSpeed;
				}
			}
		}
		
		public void SetKinematic(bool inKinematic)
		{
			if(rb)
			{
				rb.isKinematic = inKinematic;
				// This uses the fixed 1000, not the maxAngularVelocity field, and it is set again
				// each time physics resumes.
				if(!inKinematic) rb.maxAngularVelocity = 1000f;
			}
		}
		
		public void OnTriggerEnter(Collider other)
		{
				if(other.gameObject.CompareTag("Finish"))
				{
					onLevelFinish.Invoke();
				}
		}
	}
}
