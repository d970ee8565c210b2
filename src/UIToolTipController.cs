/*
 * Shows one shared tooltip bubble at a world position, holding either text or an instantiated
 * prefab screen, with a tail pointing back at the target. Each Show overload sets the body's
 * padding and width, then calls SetTargetAndConfig to place the root and resolve the tail
 * direction. It then fills the content and raises playShowTweens, which Update turns into the show
 * tween on the next frame. Meanwhile the UpdatePivot coroutine waits a frame for layout before
 * shifting the body around the tail. OnClickClose hands the hide tween to Update, and when that
 * tween completes, Cleanup destroys the screen and fires actionClose. Update also drives the
 * auto-close timeout and an optional countdown line.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

public class UIToolTipController : Singleton<UIToolTipController>
{
	/// <summary>
	/// Per-show options. A timeout of 0 or less means no auto close, and a fixedWidth or
	/// fixedHeight of 0 or less leaves that size to the layout group. A maxWidth of -1 falls back
	/// to 250 pixels, and closeCollider switches both the close button and the blocking canvas.
	/// </summary>
	[Serializable]
	public class Config
	{
		public float timeout = 0f;
		public TailDirection tailDirection = TailDirection.Down;

		public int fixedWidth = -1;
		public int fixedHeight = -1;
		public float maxWidth = -1;

		public bool closeCollider = true;

		public Image flickerFrame;
	}

	/// <summary>
	/// The first four values are applied directly. SetTargetAndConfig turns the Auto values into
	/// one of them before they reach the tailDirection setter.
	/// </summary>
	public enum TailDirection
	{
		Left,
		Right,
		Up,
		Down,

		AutoLeftRight,
		AutoUpDown,
		Auto,
	}

	[Header("Tooltip")]
	[SerializeField] private UITweenController showTween;
	[SerializeField] private UITweenController hideTween;
	[SerializeField] private UITweenController flickerFrameShowTween;
	[SerializeField] private UITweenController flickerFrameHideTween;
	[SerializeField] private Transform root;
	[SerializeField] private LORNETIATextMeshProUGUI text;
	[SerializeField] private GameObject body;
	[SerializeField] private RectTransform tailTransform;
	[SerializeField] private Button buttonClose;
	[SerializeField] private CanvasGroup blockCanvas;

	TailDirection _TailDirection;
	GameObject screen = null;

	/// <summary>
	/// Text passed to the last text Show. Update rebuilds the label from it with the countdown
	/// appended.
	/// </summary>
	string textOrigin = string.Empty;

	//Default max width is 250 pixels
	float defaultMaxWidth = 250;

	/// <summary>
	/// Show and hide requests are raised here and carried out by the next Update.
	/// </summary>
	bool playShowTweens = false;
	bool playHideTweens = false;

	/// <summary>
	/// Seconds left before auto close; 0 means none.
	/// </summary>
	float timeoutRemain = 0f;

	/// <summary>
	/// End of an optional countdown shown under the text; null when no countdown runs.
	/// </summary>
	DateTime? endTime = null;

	/// <summary>
	/// Run once by Cleanup after the tooltip closes, then cleared.
	/// </summary>
	public System.Action actionClose = null;

	/// <summary>
	/// Rotates the tail about z: Right is 0 degrees, Up 90, Down -90 and Left -180. Auto values
	/// leave the rotation unchanged.
	/// </summary>
	TailDirection tailDirection
	{
		get { return _TailDirection; }
		set
		{
			_TailDirection = value;
			switch (_TailDirection)
			{
				case TailDirection.Left:
					tailTransform.localRotation = Quaternion.Euler(0, 0, -180);
					break;
				case TailDirection.Right:
					tailTransform.localRotation = Quaternion.Euler(0, 0, 0);
					break;
				case TailDirection.Up:
					tailTransform.localRotation = Quaternion.Euler(0, 0, 90);
					break;
				case TailDirection.Down:
					tailTransform.localRotation = Quaternion.Euler(0, 0, -90);
					break;
			}
		}
	}

	public GameObject Screen
	{
		get
		{
			return this.screen;
		}
	}

	void Start()
	{
	}

	void Update()
	{
		// OnClickClose sets timeoutRemain to 0, which stops this countdown.
		if (timeoutRemain > 0f)
		{
			timeoutRemain -= Time.deltaTime;
			if (timeoutRemain <= 0f)
			{
				OnClickClose();
			}
		}

		// Show is handled before hide, so when both are raised in one frame the hide waits for the
		// next Update.
		if (playShowTweens)
		{
			playShowTweens = false;
			showTween.Play();
		}
		else if (playHideTweens)
		{
			playHideTweens = false;
			// Cleanup runs when the hide tween completes.
			hideTween.PlayWithCallback(delegate ()
			{
				Cleanup();
			}, true);
		}

		if (endTime != null)
		{
			uint unix_end = endTime.Value.UnixTimestamp();
			uint unix_now = TFUtils.ServerTimeUtc.UnixTimestamp();
			// The unsigned subtraction wraps when the end has passed, but remains is used only
			// when unix_end >= unix_now. For example, an end of 1000 and a now of 940 give 60.
			uint remains = unix_end - unix_now;

			if (unix_end >= unix_now)
			{
				string timerStringBase = LORNETIALocalization.Get("!!TIMER_COUNTDOWN");
				// The "<timer>" token in the localized template is replaced with the remaining
				// time formatted by PlayerInfoScript.BuildSeasonDaysString.
				string timerString = timerStringBase.Replace("<timer>", PlayerInfoScript.BuildSeasonDaysString((int)remains));
				text.text = textOrigin + "\n\n" + timerString;
			}
			else
			{
				text.text = textOrigin + "\n\n" + LORNETIALocalization.Get("!!ENDED");
				// Clearing endTime stops further updates and leaves the ended text in place.
				endTime = null;
			}
		}
	}

	public bool IsActive()
	{
		if (root == null)
		{
			return false;
		}

		return root.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// A tooltip whose hide tween is playing counts as already closing.
	/// </summary>
	public bool IsActiveNotClosing()
	{
		return IsActive() && !hideTween.AnyTweenPlaying();
	}

	public void Show(GameObject targetObject, Config config, string text, float maxWidth = -1, DateTime? _end = null)
	{
		Show(targetObject.transform.position, config, text, maxWidth);

		// Set after the inner Show, which clears endTime; the other order would lose the
		// countdown.
		endTime = _end;
	}

	public void Show(Vector3 targetPosition, Config config, string text, float maxWidth = -1)
	{
		var layoutElement = body.GetComponent<LayoutElement>();
		// In Unity, -1 leaves the LayoutElement's preferred width unset, so the content drives it.
		layoutElement.preferredWidth = -1;

		var layout = body.GetComponent<HorizontalOrVerticalLayoutGroup>();
		// Text mode uses 12-pixel padding on every side; prefab mode uses none.
		layout.padding.left = 12;
		layout.padding.right = 12;
		layout.padding.top = 12;
		layout.padding.bottom = 12;

		endTime = null;
		SetTargetAndConfig(targetPosition, config);
		textOrigin = text;
		// Places the label under body before it is sized.
		this.text.transform.SetParent(body.transform);
		// A maxWidth argument of -1 defers to config.maxWidth, which updateMaxWidth turns into 250
		// if it is also -1.
		if (maxWidth == -1)
		{
			updateMaxWidth(config.maxWidth);
		}
		else
		{
			updateMaxWidth(maxWidth);
		}
		this.text.text = text;

		playShowTweens = true;

		// Started after the width is set, so the frame it waits lets the layout settle at the new
		// size.
		StartCoroutine(UpdatePivot());

		// Registers OnClickClose with the back-button handler; OnClickClose removes it again.
		if (MisaFen.Singleton<BackButtonManager>.HasInstance)
		{
			MisaFen.Singleton<BackButtonManager>.Instance.AddBackCall(OnClickClose);
		}
	}

	/// <summary>
	/// Looks up the prefab by name through UIPrefabs and passes it on to the overloads that take a
	/// GameObject prefab.
	/// </summary>
	public void Show(GameObject target, Config config, string prefabName, UIScreen.ScreenInfo info, float maxWidth = -1)
	{
		Show(target, config, UIPrefabs.GetPrefab(prefabName), info, maxWidth);
	}

	public void Show(Vector3 targetPosition, Config config, string prefabName, UIScreen.ScreenInfo info, float maxWidth = -1)
	{
		Show(targetPosition, config, UIPrefabs.GetPrefab(prefabName), info, maxWidth, false);
	}

	public void Show(GameObject target, Config config, GameObject prefab, UIScreen.ScreenInfo info, float maxWidth = -1, Action onActionClose = null)
	{
		Show(target.transform.position, config, prefab, info, maxWidth, false, onActionClose);
	}

	public void Show(Vector3 targetPosition, Config config, GameObject prefab, UIScreen.ScreenInfo info, float maxWidth = -1, bool ignorePadding = false, Action onActionClose = null)
	{
		var layoutElement = body.GetComponent<LayoutElement>();
		layoutElement.preferredWidth = -1;

		var layout = body.GetComponent<HorizontalOrVerticalLayoutGroup>();
		layout.padding.left = 0;
		layout.padding.right = 0;
		layout.padding.top = 0;
		layout.padding.bottom = 0;

		endTime = null;
		SetTargetAndConfig(targetPosition, config);
		// A screen still shown from a previous prefab tooltip is replaced.
		if (screen != null)
		{
			Destroy(screen);
		}
		// The prefab is instantiated under body, so the body's layout group arranges it.
		screen = body.InstantiateAsChild(prefab);
		UIToolTipScreen toolTipScreen = screen.GetComponent<UIToolTipScreen>();
		if (toolTipScreen != null)
		{
			toolTipScreen.Populate(info);
		}

		float screenWidth = defaultMaxWidth;
		if (screen != null)
		{
			screenWidth = screen.gameObject.GetComponent<RectTransform>().GetWidth();
		}

		float horizontalPadding = layout.padding.left + layout.padding.right;
		
		float originWidth = 0f;

		if(screen.gameObject.GetComponent<LayoutElement>() != null)
		{
			originWidth = screen.gameObject.GetComponent<LayoutElement>().minWidth;
		}

		// A width of 0, or one below the prefab's LayoutElement.minWidth, is raised to minWidth.
		// For example, a screen 0 wide with a minWidth of 300 gets 300.
		if (screenWidth == 0f || screenWidth < originWidth)
		{
			screenWidth = originWidth;
		}

		if (ignorePadding)
		{
			updateMaxWidth(screenWidth);
		}
		else
		{
			updateMaxWidth(screenWidth + horizontalPadding);
		}

		// Clears any text left from a previous text tooltip.
		this.text.text = string.Empty;

		playShowTweens = true;

		StartCoroutine(UpdatePivot());

		// Unlike the text overload, this one registers no back-button call and sets the close
		// callback instead. Passing null clears any earlier callback.
		actionClose = onActionClose;
	}

	public void SetTargetAndConfig(Vector3 target, Config config)
	{
		root.position = target;
		TailDirection requestedDirection = config.tailDirection;

		// AutoLeftRight and AutoUpDown compare the root's world position with 0. An x of 0 or less
		// gives Left, otherwise Right; a y of 0 or less gives Up, otherwise Down.
		if (config.tailDirection == TailDirection.AutoLeftRight)
		{
			config.tailDirection = (root.position.x <= 0) ? TailDirection.Left : TailDirection.Right;
		}
		else if (config.tailDirection == TailDirection.AutoUpDown)
		{
			config.tailDirection = (root.position.y <= 0) ? TailDirection.Up : TailDirection.Down;
		}
		else if (config.tailDirection == TailDirection.Auto)
		{
			// Splits the screen along its two diagonals into four triangles. Above the rising
			// diagonal and below the falling one gives Left, above both gives Up, below both gives
			// Down, and below the rising and above the falling gives Right. On a 1920 by 1080
			// screen, a point at (100, 540) has a triRatioY of 56.25; 540 lies above that and
			// below 1023.75, so the result is Left.
			Vector3 rootScreenPosition = Camera.main.WorldToScreenPoint(root.position);
			TailDirection[][] directions = new TailDirection[2][]
			{
				new TailDirection[] { TailDirection.Left, TailDirection.Up },
				new TailDirection[] { TailDirection.Down, TailDirection.Right }
			};

			TailDirection[] selectedDirections;

			float ratioY = (float)Camera.main.pixelHeight / (float)Camera.main.pixelWidth;
			float triRatioY = ratioY * rootScreenPosition.x;

			if (rootScreenPosition.y > triRatioY)
			{
				selectedDirections = directions[0];
			}
			else
			{
				selectedDirections = directions[1];
			}

			if (rootScreenPosition.y < (-triRatioY + Camera.main.pixelHeight))
			{
				config.tailDirection = selectedDirections[0];
			}
			else
			{
				config.tailDirection = selectedDirections[1];
			}
		}

		ApplyConfig(config);
		// The caller's config keeps its Auto direction for the next target.
		config.tailDirection = requestedDirection;

		// closeCollider also decides whether the blocking canvas catches clicks behind the
		// tooltip.
		if (buttonClose != null)
		{
			buttonClose.interactable = config.closeCollider;
		}

		if (blockCanvas != null)
		{
			blockCanvas.blocksRaycasts = config.closeCollider;
		}
	}

	void ApplyConfig(Config config)
	{
		this.tailDirection = config.tailDirection;
		this.timeoutRemain = config.timeout;

		var bodySizeFitter = body.GetComponent<HorizontalOrVerticalLayoutGroup>();

		// A fixed size above 0 takes that axis away from the layout group and sets it on the
		// text's rect directly.
		if (config.fixedWidth <= 0)
		{
			bodySizeFitter.childControlWidth = true;
		}
		else
		{
			bodySizeFitter.childControlWidth = false;
			this.text.rectTransform.SetWidth(config.fixedWidth);
		}

		if (config.fixedHeight <= 0)
		{
			bodySizeFitter.childControlHeight = true;
		}
		else
		{
			bodySizeFitter.childControlHeight = false;
			this.text.rectTransform.SetHeight(config.fixedHeight);
		}
	}

	public IEnumerator UpdatePivot()
	{
		// Waits one frame so the body's rect reflects the new content before its size is read.
		yield return null;

		Vector3 localPos = root.localPosition;
		HorizontalOrVerticalLayoutGroup bodyLayoutGroup = body.GetComponent<HorizontalOrVerticalLayoutGroup>();
		RectTransform bodyRectTransform = body.GetComponent<RectTransform>();
		Vector2 anchoredPos = bodyRectTransform.anchoredPosition;
		Vector2 pivot = bodyRectTransform.pivot;

		// ADJUST PIVOT

		float halfTailWidth = tailTransform.rect.width / 2.0f;
		// For Up and Down, pivot x follows the target's horizontal screen fraction, clamped so the
		// tail stays inside the padding plus half the tail width. A 200-wide body with padding 12
		// and a 20-wide tail allows 0.11 to 0.89, so a target at 1800 of 1920 pixels (0.9375) is
		// clamped to 0.89.
		if (tailDirection == TailDirection.Up || tailDirection == TailDirection.Down)
		{
			float lowX = (bodyLayoutGroup.padding.left + halfTailWidth) / bodyRectTransform.rect.width;
			float highX = (bodyRectTransform.rect.width - bodyLayoutGroup.padding.right - halfTailWidth) / bodyRectTransform.rect.width;	
			Vector3 rootScreenPosition = Camera.main.WorldToScreenPoint(root.position);
			pivot.x = Mathf.Clamp(rootScreenPosition.x / Camera.main.pixelWidth, lowX, highX);
		}
		else if (tailDirection == TailDirection.Left || tailDirection == TailDirection.Right)
		{
			// The same clamp on the vertical axis for Left and Right tails.
			float lowY = (bodyLayoutGroup.padding.bottom + halfTailWidth) / bodyRectTransform.rect.height;
			float highY = (bodyRectTransform.rect.height - bodyLayoutGroup.padding.top - halfTailWidth) / bodyRectTransform.rect.height;
			Vector3 rootScreenPosition = Camera.main.WorldToScreenPoint(root.position);
			pivot.y = Mathf.Clamp(rootScreenPosition.y / Camera.main.pixelHeight, lowY, highY);
		}

		// On the tail's own axis, the pivot moves to the body's edge and the body is pushed one
		// tail width from its anchor. Down, for example, puts the body's bottom edge a tail width
		// above the anchor.
		float tailOffset = tailTransform.rect.width;
		switch (tailDirection)
		{
			case TailDirection.Left:
				pivot.x = 0;
				anchoredPos.x = tailOffset;
				anchoredPos.y = 0;
				break;
			case TailDirection.Right:
				pivot.x = 1;
				anchoredPos.x = -tailOffset;
				anchoredPos.y = 0;
				break;
			case TailDirection.Up:
				pivot.y = 1;
				anchoredPos.x = 0;
				anchoredPos.y = -tailOffset;
				break;
			case TailDirection.Down:
				pivot.y = 0;
				anchoredPos.x = 0;
				anchoredPos.y = tailOffset;
				break;
		}

		bodyRectTransform.pivot = pivot;
		bodyRectTransform.anchoredPosition = anchoredPos;
		UpdatePrefferedWidth();
	}

	private void UpdatePrefferedWidth()
	{
	}

	/// <summary>
	/// Has an effect only when body carries a ContentSizeFitterMaxWidthField; -1 maps to
	/// defaultMaxWidth.
	/// </summary>
	private void updateMaxWidth(float maxWidth)
	{
		if (body.GetComponent<ContentSizeFitterMaxWidthField>() != null)
		{
			if (maxWidth == -1)
			{
				body.GetComponent<ContentSizeFitterMaxWidthField>().maxWidth = defaultMaxWidth;
			}
			else
			{
				body.GetComponent<ContentSizeFitterMaxWidthField>().maxWidth = maxWidth;
			}
		}
	}

	/// <summary>
	/// Skips tooltips that are already hiding, so the hide is not requested twice.
	/// </summary>
	public void CloseIfOpen()
	{
		if (IsActiveNotClosing())
		{
			OnClickClose();
		}
	}

	public void OnClickClose()
	{
		// Stops the countdown and the timeout, so Update neither rewrites the text nor closes a
		// second time.
		endTime = null;

		if (MisaFen.Singleton<BackButtonManager>.HasInstance)
		{
			MisaFen.Singleton<BackButtonManager>.Instance.RemoveBackCall(OnClickClose);
		}

		timeoutRemain = 0f;

		// The hide is left to Update; without a hide tween, Cleanup runs at once.
		if (hideTween != null)
		{
			playHideTweens = true;
		}
		else
		{
			Cleanup();
		}
	}


	public void Cleanup()
	{
		root.transform.localScale = Vector3.one;

		if (screen != null)
		{
			Destroy(screen);
			screen = null;
		}

		// The callback is taken and cleared before it runs. A callback that opens a new tooltip
		// and sets actionClose again therefore keeps its new value.
		Action tmpAction = actionClose;
		actionClose = null;

		if (tmpAction != null)
			tmpAction();
	}

	/// <summary>
	/// Rebuilds a color tween and an alpha tween on the target from the source controller.
	/// Tweens[0] must be a TweenColor and Tweens[1] a TweenAlpha; otherwise the as casts yield null
	/// and reading from or to throws. Existing components of both kinds are destroyed first, but
	/// Unity defers Destroy to the end of the frame, so the old and new components exist together
	/// until then.
	/// </summary>
	void CopyAndPlayTweenController(UITweenController copyTweenController, GameObject taregtObj)
	{
		if (taregtObj.GetComponent<TweenColor>() != null)
		{
			Destroy(taregtObj.GetComponent<TweenColor>());
		}

		if (taregtObj.GetComponent<TweenAlpha>() != null)
		{
			Destroy(taregtObj.GetComponent<TweenAlpha>());
		}

		taregtObj.gameObject.SetActive(true);

		TweenColor newObjectTweenColor = taregtObj.AddComponent<TweenColor>();
		newObjectTweenColor.duration = copyTweenController.Tweens[0].duration;
		newObjectTweenColor.animationCurve = copyTweenController.Tweens[0].animationCurve;
		newObjectTweenColor.from = (copyTweenController.Tweens[0] as TweenColor).from;
		newObjectTweenColor.to = (copyTweenController.Tweens[0] as TweenColor).to;
		newObjectTweenColor.PlayForward();

		TweenAlpha newObjectTweenAlpha = taregtObj.AddComponent<TweenAlpha>();
		newObjectTweenAlpha.duration = copyTweenController.Tweens[1].duration;
		newObjectTweenAlpha.animationCurve = copyTweenController.Tweens[1].animationCurve;
		newObjectTweenAlpha.from = (copyTweenController.Tweens[1] as TweenAlpha).from;
		newObjectTweenAlpha.to = (copyTweenController.Tweens[1] as TweenAlpha).to;
		newObjectTweenAlpha.PlayForward();
	}
}
