using UnityEngine;

/// <summary>
/// Walks this object along a Bezier spline in duration seconds, facing along the path; the
/// spline is made of cubic curves sharing end points (points 0-3, 3-6, ...). Restart sends it
/// back to the start.
/// </summary>
public partial class BezierSplineWalker : MonoBehaviour
{
	public Transform[] points;
	public float duration = 5f;
	public bool loop = true;

	private float _progress;

	void Update()
	{
		int curveCount = (points != null && points.Length >= 4) ? (points.Length - 1) / 3 : 0;
		if (curveCount == 0 || duration <= 0f)
		{
			return;
		}

		_progress += Time.deltaTime / duration;
		if (_progress > 1f)
		{
			_progress = loop ? _progress - 1f : 1f;
		}

		// Which curve the progress falls in, and how far along it.
		float t = _progress * curveCount;
		int curve = Mathf.Min((int)t, curveCount - 1);
		t -= curve;
		int i = curve * 3;

		Vector3 position = GetPoint(points[i].position, points[i + 1].position, points[i + 2].position, points[i + 3].position, t);
		Vector3 direction = GetDirection(points[i].position, points[i + 1].position, points[i + 2].position, points[i + 3].position, t);
		transform.position = position;
		if (direction != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(direction);
		}
	}

	public void Restart()
	{
		_progress = 0f;
	}

	private static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}

	private static Vector3 GetDirection(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
	}
}
