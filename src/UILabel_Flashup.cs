using System.Collections;
using UnityEngine;

/// <summary>
/// A label that flashes up over a point of the game world, plays its tweens and switches itself
/// off when done.
/// </summary>
public partial class UILabel_Flashup : MonoBehaviour
{
	public UILabel label;
	public GameObject uiRoot;
	public Camera gameCamera;
	public int tweenGroup;
	public float duration = 1f;

	/// <summary>
	/// Shows the flashup over inWorldPos; a null inText keeps the label's own text.
	/// </summary>
	public void ShowFlashup(string inText, Vector3 inWorldPos)
	{
		if (inText != null && label)
		{
			label.text = inText;
		}

		UICamera uiCamera = UICamera.FindCameraForLayer(gameObject.layer);
		if (gameCamera && uiCamera)
		{
			Vector3 viewportPos = gameCamera.WorldToViewportPoint(inWorldPos);
			Vector3 uiPos = uiCamera.cachedCamera.ViewportToWorldPoint(viewportPos);
			uiPos.z = transform.position.z;
			transform.position = uiPos;
		}

		gameObject.SetActive(true);
		UIUtils.PlayTweenGroup(gameObject, tweenGroup);
		StartCoroutine(HideWhenDone());
	}

	private IEnumerator HideWhenDone()
	{
		yield return new WaitForSeconds(duration);
		gameObject.SetActive(false);
	}
}
