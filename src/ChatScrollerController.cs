using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Chat list scroller: scrolls smoothly to a position, and when the view reaches the top asks the
/// channel for older messages, reporting the load through OnLoadStatusChanged.
/// </summary>
public class ChatScrollerController : ScrollerController
{
	// Seconds a ScrollToPosition takes.
	public float scrollTime = 0.25f;

	// Scrolling this near the top (in units) loads older messages.
	public float loadMoreThreshold = 1f;

	public event Action<bool> OnLoadStatusChanged;

	// The channel that older messages come from; null while no chat is shown.
	public ChatChannelLoadMoreMessages loadMore;

	public bool autoScrolling
	{
		get;
		private set;
	}

	bool loading;

	// A scroll reached the top in this frame.
	bool topReached;

	Coroutine scrollRoutine;

	void Start()
	{
		myScroller.scrollerScrolled += OnScrolled;
	}

	void OnDestroy()
	{
		if (myScroller != null)
		{
			myScroller.scrollerScrolled -= OnScrolled;
		}
	}

	public float GetScrollerPos()
	{
		return myScroller.ScrollPosition;
	}

	public void ScrollToPosition(float position)
	{
		if (scrollRoutine != null)
		{
			StopCoroutine(scrollRoutine);
		}
		scrollRoutine = StartCoroutine(ScrollRoutine(Mathf.Clamp(position, 0f, Mathf.Max(0f, myScroller.ScrollSize))));
	}

	IEnumerator ScrollRoutine(float to)
	{
		autoScrolling = true;
		float from = myScroller.ScrollPosition;
		float time = 0f;
		while (time < scrollTime)
		{
			time += Time.deltaTime;
			myScroller.ScrollPosition = Mathf.Lerp(from, to, Mathf.Clamp01(time / scrollTime));
			yield return null;
		}
		// The last step is a scroll of its own, so reaching the top this way loads older messages.
		autoScrolling = false;
		scrollRoutine = null;
		myScroller.ScrollPosition = to;
	}

	void OnScrolled(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, Vector2 val, float scrollPosition)
	{
		if (!autoScrolling && scrollPosition <= loadMoreThreshold && myScroller.ScrollSize > 0f)
		{
			topReached = true;
		}
	}

	/// <summary>
	/// Loads older messages when a scroll to the top is still there at the end of its frame, so a
	/// list that is rebuilt (through the top) and jumps back to its end loads nothing.
	/// </summary>
	void Update()
	{
		if (topReached && !autoScrolling && myScroller.ScrollPosition <= loadMoreThreshold)
		{
			LoadOlder();
		}
		topReached = false;
	}

	/// <summary>
	/// Asks the channel for messages older than the first one shown.
	/// </summary>
	public void LoadOlder()
	{
		if (loading || loadMore == null || !loadMore.ShouldLoadMoreChatMessages(Common.APPEND_ON_HEAD))
		{
			return;
		}
		long? start;
		long? end;
		loadMore.GetStartEndTimes(out start, out end);
		if (start == null)
		{
			return;
		}
		SetLoading(true);
		if (!loadMore.LoadMoreChatMessages(Common.APPEND_ON_HEAD, start.Value, loadMore.loadMoreMessageCount, OnLoaded))
		{
			SetLoading(false);
		}
	}

	void OnLoaded(bool any, int count, int direction)
	{
		SetLoading(false);
	}

	void SetLoading(bool value)
	{
		loading = value;
		if (OnLoadStatusChanged != null)
		{
			OnLoadStatusChanged(value);
		}
	}
}
