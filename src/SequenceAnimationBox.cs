/*
 * Plays the `UIAnimationBox` components found under this object, including inactive ones, in order
 * of `sequenceGroup`. Boxes in the same group start together, and the next group starts when the
 * last box of the previous group finishes. The list is filled in `Start`, or later by `Reset` or
 * `PlaySequenceAnimation` when it is still empty. After the final box, the callback runs, delayed
 * by `callbackDelay` when that is nonzero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class SequenceAnimationBox : MonoBehaviour {

	[SerializeField]private List<UIAnimationBox> animationBoxList = new List<UIAnimationBox>();
	private int currentGroupId;
	private int currentIdx;
	[SerializeField]private float callbackDelay = 0;

	void Start()
	{
		GetUIAnimationBoxs();
	}

	/// <summary>
	/// `OrderBy` is stable, so boxes in the same group keep their hierarchy order. When no boxes
	/// are found, the list is left as it was.
	/// </summary>
	void GetUIAnimationBoxs()
	{
		List<UIAnimationBox> temp = new List<UIAnimationBox>();

		UIAnimationBox[] tempAry = gameObject.GetComponentsInChildren<UIAnimationBox>(true);
		if (tempAry.Length > 0)
		{
			temp.AddRange(tempAry);
		}
		else
		{
			return;
		}

		animationBoxList = temp.OrderBy(item => item.sequenceGroup).ToList();
	}

	public void Reset()
	{
		if (animationBoxList.Count == 0)
		{
			GetUIAnimationBoxs();
			if (animationBoxList.Count == 0)
			{
				return;
			}
		}
		foreach (UIAnimationBox box in animationBoxList)
		{
			box.Reset();
		}
	}

	/// <summary>
	/// Restarts from the first box. With no boxes, the callback runs at once.
	/// </summary>
	public void PlaySequenceAnimation(Action callback, bool reverse = false)
	{
		currentIdx = 0;
		if (animationBoxList.Count == 0)
		{
			GetUIAnimationBoxs();
			if (animationBoxList.Count == 0)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
		}

		SequenceAnimation(callback, reverse);
	}

	/// <summary>
	/// A box whose successor has the same group starts with no callback, and the walk moves on
	/// immediately. The last box of a group advances the walk from its completion callback. For
	/// example, groups [0, 0, 1] start boxes 0 and 1 together, and box 2 starts when box 1
	/// finishes. `reverse` is passed to each box; the order of the boxes stays the same.
	/// </summary>
	void SequenceAnimation(Action callback, bool reverse = false)
	{
		if (currentIdx < animationBoxList.Count)
		{
			if (currentIdx < animationBoxList.Count - 1)
			{
				if (animationBoxList[currentIdx].sequenceGroup != animationBoxList[currentIdx + 1].sequenceGroup)
				{
					animationBoxList[currentIdx].StartAnimation(()=>{
						currentIdx++;
						SequenceAnimation(callback, reverse);
					}, reverse);
				}
				else
				{
					animationBoxList[currentIdx].StartAnimation(null, reverse);
					currentIdx++;
					SequenceAnimation(callback, reverse);
				}
			}
			else 
			{
				if (callbackDelay != 0)
				{
					animationBoxList[currentIdx].StartAnimation(()=>{
						LeanTween.delayedCall(callbackDelay, callback);
					}, reverse);
				}
				else
				{
					animationBoxList[currentIdx].StartAnimation(callback, reverse);
				}
			}
		}
	}
}
