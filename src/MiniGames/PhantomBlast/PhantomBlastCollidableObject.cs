/*
 * Applies an effect to an object that touches this one, but only when that object's tag is in
 * collisionTriggerNames. Trigger contacts count only when isTrigger is set, while solid contacts
 * always count. Either way, HasCollided latches hasCollided, makes this object's own body
 * kinematic, and runs the chosen effect. The effect either slows the other body, explodes after a
 * delay, or hides the mesh and shows pickup effects before removal. With allowMulitpleTrigger the
 * latch reopens after half a second. Separately, a body still moving a quarter second after any
 * collision is damped in FixedUpdate until it stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastCollidableObject : MonoBehaviour
	{
		public enum CollideEffect
		{
			None,
			SlowDownPercent,
			Explode,
			Gem,
			SpeedUp
		}
		public bool isTrigger;
		public bool allowMulitpleTrigger;
		public string[] collisionTriggerNames;
		public CollideEffect collideEffect;
		public float effectAmount;
		public GameObject meshObject;
		public GameObject explosionPrefab;
		public GameObject pickupFX;

		[RootSelectorAttribute("Collision SFX", "AudioChartData")]
		public string collisionSFX;
		public float explosionDelayTime;
		public float despawnTime;

		private PhantomBlastGameManager _game;
		private GameObject explosionFX;
		private bool hasCollided = false;
		private bool hasExploded = false;
		private bool isDestroyed = false;

		private Rigidbody _rbody;
		private bool isMoving;

		

		private Transform parentTrans;

		private void Start()
		{
			_game = PhantomBlastGameManager.instance;
			_rbody = GetComponent<Rigidbody>();
		}
		
		private void OnTriggerEnter(Collider inCollider)
		{
			if (isTrigger && !hasCollided && collisionTriggerNames.Length > 0)
			{
				for(int i = 0; i < collisionTriggerNames.Length; i++)
				{
					// The loop does not break, so a collider matching several listed tags calls
					// HasCollided once per match within the same event.
					if (inCollider.gameObject.CompareTag(collisionTriggerNames[i]))
					{
						HasCollided(inCollider);
					}
				}
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (!hasCollided && collisionTriggerNames.Length > 0)
			{
				for (int i = 0; i < collisionTriggerNames.Length; i++)
				{
					if (collision.gameObject.CompareTag(collisionTriggerNames[i]))
					{
						HasCollided(collision.collider);
					}
				}
			}
			// This runs on every collision, matched or not, whenever the object has a Rigidbody.
			if(_rbody != null)
			{
				StartCoroutine(MoveDelay());
			}
		}

		IEnumerator MoveDelay()
		{
			yield return new WaitForSeconds(0.25f);
			if(_rbody.velocity.magnitude > 0.1f)
			{
				isMoving = true;
			}
		}

		public void HasCollided(Collider inCollider)
		{
			hasCollided = true;

			if (_rbody != null)
				_rbody.isKinematic = true;

			StartCoroutine(CollisionEffects(inCollider.gameObject));
			if (allowMulitpleTrigger) StartCoroutine(EnableCollision());
		}

		IEnumerator CollisionEffects(GameObject inObj)
		{
			if(this.collideEffect == CollideEffect.SlowDownPercent)
			{
				// effectAmount is a percentage: 25 leaves 0.75 of the other body's linear and
				// angular velocity, and 100 stops it. The touching object must carry a Rigidbody.
				float convertedPercentage = 1 - (effectAmount / 100);
				inObj.GetComponent<Rigidbody>().velocity *= convertedPercentage;
				inObj.GetComponent<Rigidbody>().angularVelocity *= convertedPercentage;
			}
			else if(this.collideEffect == CollideEffect.Explode)
			{
				if (explosionPrefab != null && !hasExploded)
				{
					StartCoroutine(StartExplode(explosionDelayTime));
				}
			}
			else if(this.collideEffect == CollideEffect.Gem)
			{
				meshObject.SetActive(false);
				pickupFX.SetActive(true);
				PlaySFX();
				int gemAmount = (int)effectAmount;
				RemoveObject();
			}

			yield return new WaitForSeconds(0.06f);
		}

		IEnumerator EnableCollision()
		{
			yield return new WaitForSeconds(0.5f);
			hasCollided = false;
		}

		IEnumerator StartExplode(float inDelay)
		{
			yield return new WaitForSeconds(inDelay);
			PlayExplode();
			PlaySFX();
		}

		void PlaySFX()
		{
		}

		public virtual void PlayExplode()
		{
			hasExploded = true;
			explosionFX = GameObject.Instantiate(explosionPrefab, transform.position, Quaternion.identity) as GameObject;
			explosionFX.transform.parent = transform;
			meshObject.SetActive(false);
			RemoveObject();
		}

		public void RemoveObject()
		{
			// The isDestroyed latch turns repeat calls into no-ops, and the object outlives its
			// explosion effect by 0.1 seconds.
			if(!isDestroyed)
			{
				isDestroyed = true;
				if (explosionPrefab != null)
				{
					Destroy(explosionFX, despawnTime);
				}
				Destroy(gameObject, despawnTime + 0.1f);
			}
		}

		void FixedUpdate()
		{
			if(isMoving)
			{
				float magnitude = _rbody.velocity.magnitude;
				// Between 0.1 and 1 the speed decays by 2% per physics step. Below 0.1 the body is
				// zeroed and put to sleep, which ends the damping.
				if(magnitude < 1f)
				{
					if(magnitude < 0.1f)
					{
						_rbody.velocity = _rbody.angularVelocity = Vector3.zero;
						_rbody.Sleep();
						isMoving = false;
					}
					else
					{
						_rbody.velocity *= 0.98f;
					}
				}
			}
		}	
	}
}
