/*
 * On each enable, collects the child tweeners of the in and out groups, sets each one's scale to
 * zero and gives it a random start delay between delayMin and delayMax.
 */
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_TweenRandomize : ManagedBehaviour 
{
	public float delayMin;
	public float delayMax;

	public int inTweenGroup;
	public int outTweenGroup;

	List<UITweener> tweensIn = new List<UITweener>();
	List<UITweener> tweensOut = new List<UITweener>();

	public override void MOnEnable()
	{
		base.MOnEnable();

		// Both lists are gathered again on every enable, replacing the previous ones.
		tweensIn = gameObject.transform.GetAllChildUITweeners(inTweenGroup);
		tweensOut = gameObject.transform.GetAllChildUITweeners(outTweenGroup);

		Randomize(tweensIn);
		Randomize(tweensOut);
	}

	void Randomize(List<UITweener> tweens)
	{
		for(int i = 0; i < tweens.Count; i++)
		{
			if(tweens[i] != null)
			{
				// Zero scale makes each tweened object start hidden.
				tweens[i].transform.localScale = SharedUtils.Zero;
				// With a delayMin of 0.1 and a delayMax of 0.4, each tweener gets its own delay
				// somewhere between 0.1 and 0.4 s, staggering the starts.
				float delay = Random.Range(delayMin, delayMax);
				tweens[i].delay = delay;
			}
		}
	}
}
