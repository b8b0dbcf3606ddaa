using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draggable answer choice in the parent challenge window. Dropping it on a UIDragDropContainer, or
/// clicking it, submits its label text. Dropping it anywhere else removes that choice from the
/// window, spawns a fresh item for it, repositions the grid and destroys this one.
/// </summary>
public class UI_ParentChallengeItem : UIDragDropItem
{
	public UILabel label;
	private UI_Window_ParentChallenge _windowParentChallenge;
	
	public void Setup(UI_Window_ParentChallenge inParentWindow, string inChoice)
	{
		_windowParentChallenge = inParentWindow;
		label.text = inChoice;

		float delay = UnityEngine.Random.Range(0.8f, 1.2f);
		UIUtils.PlayTweenGroup(gameObject,22, true, true, -1, false, 0, 0.5f);
	}

	protected override void OnDragDropRelease(GameObject surface)
    {
		UIDragDropContainer container = surface.GetComponent<UIDragDropContainer>();

		if( container )
		{
			_windowParentChallenge.SubmitAnswer(label.text);
		}
		else
		{
			// The label must hold an integer here; int.Parse throws on any other text.
			int index = int.Parse(label.text);
			_windowParentChallenge.ChoiceList.Remove(index);
			_windowParentChallenge.SpawnChoiceItem(index);
			_windowParentChallenge.gridChoices.Reposition();
			Destroy( gameObject );
		}

	}
	public void BtnClicked()
	{
		_windowParentChallenge.SubmitAnswer(label.text);
	}
	public void ScaleUP()
	{
		// Tween group 55 plays forward to scale up and in reverse in ScaleDWN.
		UIUtils.PlayTweenGroup(gameObject,55, true);
	}
	public void ScaleDWN()
	{
		UIUtils.PlayTweenGroup(gameObject,55, false);
	}

}// class UI_ParentChallengeItem
