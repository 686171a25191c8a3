/*
 * Keeps only the rows near a vertical scroll view's viewport active by hiding the content of
 * fixed-height items above and below it. Rows are registered through AddItem and RemoveItem, and
 * each scroll event recomputes the window and flips only the rows whose visibility changed.
 * hideIdxTop is the last hidden row above the window and hideIdxBot the last row inside it, so the
 * rows shown are hideIdxTop+1 through hideIdxBot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollRectItemListener : MonoBehaviour 
{
	[SerializeField] UnityEngine.UI.ScrollRect targetScrollRect;
	[SerializeField] RectTransform contentHolder;
	[SerializeField] RectTransform cacheRectTransform;
	[SerializeField] float itemHeight = 118f;
	
	int itemShowCount;
	
	int hideIdxTop;
	
	int hideIdxBot;
	
	List<ScrollRectItem> scrollRectItemList = new List<ScrollRectItem>();
	
	void OnEnable()
	{
		if (targetScrollRect == null)
			targetScrollRect = gameObject.GetComponent<UnityEngine.UI.ScrollRect>();
		if (contentHolder == null)
			contentHolder = targetScrollRect.content;
		if (cacheRectTransform == null)
			cacheRectTransform = (RectTransform)transform;
		
		targetScrollRect.onValueChanged.AddListener(HandleOnScrollValueChanged);		
	}
	
	void OnDisable()
	{
		targetScrollRect.onValueChanged.RemoveListener(HandleOnScrollValueChanged);			
	}
	
	public void AddItem(ScrollRectItem item)
	{
		scrollRectItemList.Add(item);
		// Rows that fit plus two spare, e.g. a 600-unit viewport with 118-unit rows gives 5 + 2 =
		// 7.
		itemShowCount = (int)(cacheRectTransform.rect.height / itemHeight) + 2;
	
		// Example: a content offset of 300 gives (int)(300/118) - 1 = 1, so the window starts one
		// row above the first row scrolled into view.
		int startIndex = ((int)(contentHolder.anchoredPosition.y / itemHeight)) - 1;
		// Clamped to -1..Count-1, where -1 means nothing above is hidden. AddItem only moves the
		// indices; it does not show or hide any row.
		hideIdxTop = Mathf.Max(-1, Mathf.Min(scrollRectItemList.Count - 1, startIndex));
		hideIdxBot = Mathf.Min(scrollRectItemList.Count - 1, startIndex + itemShowCount);
	}
	
	public void RemoveItem(ScrollRectItem item)
	{
		scrollRectItemList.Remove(item);
		itemShowCount = (int)(cacheRectTransform.rect.height / itemHeight) + 2;
		int startIndex = ((int)(contentHolder.anchoredPosition.y / itemHeight)) - 1;
		hideIdxTop = Mathf.Max(-1, Mathf.Min(scrollRectItemList.Count - 1, startIndex));
		hideIdxBot = Mathf.Min(scrollRectItemList.Count - 1, startIndex + itemShowCount);
		EnableItems();
	}
	
	void DisableItem(int _idx)
	{
		if(scrollRectItemList.Count == 0)
		{
			//item hasn't been init
			return;
		}
		// Example: with the top moving from 1 to 3, rows 2 and 3 are hidden; moving back from 3 to
		// 1 shows them again.
		int newTopIdx = Mathf.Max(-1, Mathf.Min(scrollRectItemList.Count - 1, _idx));
		int newBottomIdx = Mathf.Min(scrollRectItemList.Count - 1, newTopIdx + itemShowCount);
		
		if (hideIdxTop < newTopIdx)
		{
			// disable top
			for (int i = hideIdxTop + 1; i <= newTopIdx; i++)
				scrollRectItemList[i].HideContent();
		}
		else if (hideIdxTop > newTopIdx)
		{
			for (int i = newTopIdx + 1; i <= hideIdxTop; i++)
				scrollRectItemList[i].ShowContent();
		}
		hideIdxTop = newTopIdx;
		if (hideIdxBot < newBottomIdx)
		{
			for (int i = hideIdxBot + 1; i <= newBottomIdx; i++)
				scrollRectItemList[i].ShowContent();
		}
		else if (hideIdxBot > newBottomIdx)
		{
			for (int i = newBottomIdx + 1; i <= hideIdxBot; i++)
				scrollRectItemList[i].HideContent();
		}
		hideIdxBot = newBottomIdx;
	}
	
	public void EnableItems()
	{
		for (int i = hideIdxTop; i <= hideIdxBot; i++)
		{
			if (i >= 0 && i<scrollRectItemList.Count)
				scrollRectItemList[i].ShowContent();
		}
	}
	
	void HandleOnScrollValueChanged(Vector2 pos)
	{
		int currentStartIdx = ((int)(contentHolder.anchoredPosition.y / itemHeight)) - 1;
		DisableItem(currentStartIdx);
	}
}
