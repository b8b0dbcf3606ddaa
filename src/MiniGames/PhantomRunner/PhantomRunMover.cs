using UnityEngine;

namespace MiniGames.PhantomRunner
{
	/// <summary>
	/// Carries the run along the course: moves along +x at speed units a second while enabled.
	/// </summary>
	public partial class PhantomRunMover : MonoBehaviour
	{
		public float speed = 8f;

		void Update()
		{
			transform.position += Vector3.right * (speed * Time.deltaTime);
		}
	}
}
