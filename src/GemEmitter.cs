using System.Collections;
using UnityEngine;

/// <summary>
/// Shows gems being won: spawns emitCount copies of the gem prefab at this object, one every
/// emitTime seconds, each thrown upward and removed after gemLifetime.
/// </summary>
public partial class GemEmitter : MonoBehaviour
{
	public GameObject gemPrefab;
	public int emitCount = 1;
	public float emitTime = 0.1f;
	public float gemLifetime = 1f;
	public float throwSpeed = 4f;

	private Coroutine _emitting;

	public void StartEmitter()
	{
		StartEmitter(emitCount, emitTime, 0f, false);
	}

	/// <summary>
	/// Emits inEmitCount gems, one every inEmitTime seconds, after inStartDelay; inStopPrevious
	/// ends an emission still running first.
	/// </summary>
	public void StartEmitter(int inEmitCount, float inEmitTime, float inStartDelay, bool inStopPrevious)
	{
		if (inStopPrevious && _emitting != null)
		{
			StopCoroutine(_emitting);
		}
		_emitting = StartCoroutine(Emit(inEmitCount, inEmitTime, inStartDelay));
	}

	private IEnumerator Emit(int inEmitCount, float inEmitTime, float inStartDelay)
	{
		if (inStartDelay > 0f)
		{
			yield return new WaitForSeconds(inStartDelay);
		}

		for (int i = 0; i < inEmitCount; i++)
		{
			if (gemPrefab)
			{
				GameObject gem = Instantiate(gemPrefab, transform.position, Quaternion.identity) as GameObject;
				Rigidbody body = gem.GetComponent<Rigidbody>();
				if (body)
				{
					body.velocity = (Vector3.up + Random.insideUnitSphere * 0.5f) * throwSpeed;
				}
				Destroy(gem, gemLifetime);
			}

			if (inEmitTime > 0f)
			{
				yield return new WaitForSeconds(inEmitTime);
			}
		}
		_emitting = null;
	}
}
