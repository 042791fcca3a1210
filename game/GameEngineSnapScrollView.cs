using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// A scroller that snaps to one page at a time; its pages are the active children of content.
public class GameEngineSnapScrollView : Selectable, ISubmitHandler {
	public Transform content;
	public UnityEvent onSubmit = new UnityEvent();
	public event Action<int, Transform> onPageChange;
	private List<Transform> pages = new List<Transform>();

	public void RebuildContent() {
		pages.Clear();
		foreach (Transform page in content) {
			if (page.gameObject.activeSelf) {
				pages.Add(page);
			}
		}
	}

	public void ScrollTo(int index) {
		ScrollTo(index, false);
	}

	// Pages are not animated here, so both ways arrive at once.
	public void ScrollTo(int index, bool immediate) {
		if (pages.Count == 0) {
			return;
		}
		index = Math.Max(0, Math.Min(index, pages.Count - 1));
		if (onPageChange != null) {
			onPageChange(index, pages[index]);
		}
	}

	public void OnSubmit(BaseEventData eventData) {
		onSubmit.Invoke();
	}
}
