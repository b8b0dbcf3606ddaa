using UnityEngine;

namespace MiniGames.Sorting
{
	/// <summary>
	/// Carries the items resting on it along its right axis at conveyorSpeed and scrolls its belt
	/// texture to match.
	/// </summary>
	public partial class ConveyorBelt : MonoBehaviour
	{
		public float conveyorSpeed;
		public Renderer beltRenderer;
		public float textureScrollScale = 1f;

		private float _textureOffset;

		void Update()
		{
			if (beltRenderer)
			{
				_textureOffset = Mathf.Repeat(_textureOffset + conveyorSpeed * textureScrollScale * Time.deltaTime, 1f);
				beltRenderer.material.mainTextureOffset = new Vector2(_textureOffset, 0f);
			}
		}

		void OnCollisionStay(Collision inCollision)
		{
			Rigidbody body = inCollision.rigidbody;
			if (body != null && !body.isKinematic)
			{
				body.MovePosition(body.position + transform.right * (conveyorSpeed * Time.deltaTime));
			}
		}
	}
}
