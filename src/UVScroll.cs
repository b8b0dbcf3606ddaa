using UnityEngine;

/// <summary>
/// Scrolls the main texture of this object's material at scrollSpeed (UV units a second) while
/// enabled.
/// </summary>
public partial class UVScroll : MonoBehaviour
{
	public Vector2 scrollSpeed = new Vector2(0.5f, 0f);

	private Renderer _renderer;
	private Vector2 _offset;

	void Awake()
	{
		_renderer = GetComponent<Renderer>();
	}

	void Update()
	{
		if (_renderer == null)
		{
			return;
		}

		_offset += scrollSpeed * Time.deltaTime;
		_offset.x = Mathf.Repeat(_offset.x, 1f);
		_offset.y = Mathf.Repeat(_offset.y, 1f);
		_renderer.material.mainTextureOffset = _offset;
	}
}
