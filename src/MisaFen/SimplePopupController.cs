using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MisaFen
{
	/// <summary>
	/// The game's message box: a title, a body, up to two buttons and an optional text field. Popups
	/// wait in a queue, the highest priority first and otherwise in the order asked; the front one is
	/// on show until one of its buttons is pressed, which runs that button's callback and shows the
	/// next. Built from its own child objects (SimplePopup_Title, _Body, _OK, _Cancel, _Close, _Input)
	/// when no prefab gives them.
	/// </summary>
	public class SimplePopupController : Singleton<SimplePopupController>
	{
		public enum PopupPriority
		{
			Normal,
			ServerError,
			QuitButton
		}

		public delegate void PopupButtonCallback();

		public class PopupData
		{
			public string Title;
			public string Body;
			public PopupPriority Priority;
			public PopupButtonCallback OkCallback;
			public PopupButtonCallback CancelCallback;
			public PopupButtonCallback CloseCallback;
			public string OkText;
			// No cancel button when null.
			public string CancelText;
			public bool ShowClose;
			// No text field when null.
			public InputFieldConfig Input;
			public NewButtonContext[] ContextButtons;
			// A notice closes by itself after this many seconds; 0 for a popup that waits.
			public float Duration;
		}

		public class InputFieldConfig
		{
			public int MaxLength;
			public string DefaultText;

			public InputFieldConfig(int maxLength, string defaultText = "")
			{
				MaxLength = maxLength;
				DefaultText = defaultText ?? string.Empty;
			}
		}

		public class NewButtonContext
		{
			public enum ButtonColor
			{
				Blue,
				Green,
				Red
			}

			public string Title;
			public PopupButtonCallback OnClickCallback;
			public ButtonColor BtnColor;
		}

		/// <summary>
		/// The popup's frame; its hide tween plays while the popup closes.
		/// </summary>
		public class PopupFrame : MonoBehaviour
		{
			public UITweenController hidePopupTween;
		}

		public LORNETIATextMeshProUGUI Title;
		public LORNETIATextMeshProUGUI Body;
		public Button OkButton;
		public Button CancelButton;
		public Button CloseButton;
		public InputField Input;
		public PopupFrame popupFrame;

		List<PopupData> mPopups = new List<PopupData>();
		List<GameObject> mContextButtons = new List<GameObject>();
		string mInputValue = string.Empty;
		float mShownTime;

		/// <summary>
		/// The popup on show; null when none.
		/// </summary>
		public PopupData Current
		{
			get
			{
				return mPopups.Count > 0 ? mPopups[0] : null;
			}
		}

		public bool IsActive
		{
			get
			{
				return mPopups.Count > 0;
			}
		}

		public bool IsShowing
		{
			get
			{
				return IsActive;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			DontDestroyOnLoad(gameObject);
			if (Title == null)
			{
				Title = MakeChild("SimplePopup_Title").AddComponent<LORNETIATextMeshProUGUI>();
			}
			if (Body == null)
			{
				Body = MakeChild("SimplePopup_Body").AddComponent<LORNETIATextMeshProUGUI>();
			}
			OkButton = OkButton ?? MakeButton("SimplePopup_OK");
			CancelButton = CancelButton ?? MakeButton("SimplePopup_Cancel");
			CloseButton = CloseButton ?? MakeButton("SimplePopup_Close");
			if (Input == null)
			{
				Input = MakeChild("SimplePopup_Input").AddComponent<InputField>();
			}
			if (popupFrame == null)
			{
				popupFrame = gameObject.AddComponent<PopupFrame>();
			}
			if (popupFrame.hidePopupTween == null)
			{
				popupFrame.hidePopupTween = popupFrame.gameObject.AddComponent<UITweenController>();
			}
			OkButton.onClick.AddListener(OnClickOk);
			CancelButton.onClick.AddListener(OnClickCancel);
			CloseButton.onClick.AddListener(OnClickClose);
			Refresh();
		}

		GameObject MakeChild(string childName)
		{
			GameObject child = new GameObject(childName);
			child.transform.SetParent(transform, false);
			return child;
		}

		Button MakeButton(string childName)
		{
			GameObject child = MakeChild(childName);
			child.AddComponent<LORNETIATextMeshProUGUI>();
			return child.AddComponent<Button>();
		}

		void Update()
		{
			PopupData current = Current;
			if (current != null && current.Duration > 0f && Time.realtimeSinceStartup - mShownTime >= current.Duration)
			{
				Close(current, null);
			}
		}

		public PopupData ShowMessage(string title, string body, bool showClose)
		{
			return ShowMessage(title, body, null, null, PopupPriority.Normal, showClose);
		}

		public PopupData ShowMessage(string title, string body, PopupButtonCallback callback = null, PopupPriority priority = PopupPriority.Normal, bool showClose = true)
		{
			return ShowMessage(title, body, callback, null, priority, showClose);
		}

		/// <summary>
		/// A message with one button. With allowDuplicate false nothing is added while a popup of the
		/// same title and body waits.
		/// </summary>
		public PopupData ShowMessage(string title, string body, PopupButtonCallback callback, string buttonText, PopupPriority priority = PopupPriority.Normal, bool showClose = true, bool allowDuplicate = true, PopupButtonCallback closeCallback = null)
		{
			if (!allowDuplicate)
			{
				PopupData same = mPopups.Find(p => p.Title == title && p.Body == body);
				if (same != null)
				{
					return same;
				}
			}
			return Add(new PopupData
			{
				Title = title,
				Body = body,
				OkCallback = callback,
				OkText = buttonText ?? LORNETIALocalization.Get("!!BUTTON_OK"),
				Priority = priority,
				ShowClose = showClose,
				CloseCallback = closeCallback
			});
		}

		public PopupData ShowPrompt(string title, string body, PopupButtonCallback yesCallback, PopupButtonCallback noCallback = null, PopupPriority priority = PopupPriority.Normal)
		{
			return ShowPrompt(title, body, yesCallback, noCallback, null, null, priority);
		}

		/// <summary>
		/// A question with a yes and a no button; with withInput it also has a text field that starts
		/// with inputText and takes at most inputMaxLength characters (0 for no limit).
		/// </summary>
		public PopupData ShowPrompt(string title, string body, PopupButtonCallback yesCallback, PopupButtonCallback noCallback, string yesText, string noText, PopupPriority priority = PopupPriority.Normal, bool showClose = false, PopupButtonCallback closeCallback = null, bool withInput = false, string inputText = "", int inputMaxLength = 0)
		{
			return Add(new PopupData
			{
				Title = title,
				Body = body,
				OkCallback = yesCallback,
				CancelCallback = noCallback,
				OkText = yesText ?? LORNETIALocalization.Get("!!BUTTON_YES"),
				CancelText = noText ?? LORNETIALocalization.Get("!!BUTTON_NO"),
				Priority = priority,
				ShowClose = showClose,
				CloseCallback = closeCallback,
				Input = withInput ? new InputFieldConfig(inputMaxLength, inputText) : null
			});
		}

		/// <summary>
		/// Asks for a text; GetInputValue gives it once the done button is pressed.
		/// </summary>
		public PopupData ShowInput(string title, PopupButtonCallback doneCallback, PopupButtonCallback cancelCallback, PopupPriority priority = PopupPriority.Normal, string doneText = null, string cancelText = null, InputFieldConfig inputFieldConfig = null)
		{
			return Add(new PopupData
			{
				Title = title,
				Body = string.Empty,
				OkCallback = doneCallback,
				CancelCallback = cancelCallback,
				OkText = doneText ?? LORNETIALocalization.Get("!!BUTTON_OK"),
				CancelText = cancelText ?? LORNETIALocalization.Get("!!BUTTON_CANCEL"),
				Priority = priority,
				Input = inputFieldConfig ?? new InputFieldConfig(0)
			});
		}

		public PopupData ShowInputNoCancel(string title, PopupButtonCallback doneCallback, PopupPriority priority = PopupPriority.Normal, string doneText = null, InputFieldConfig inputFieldConfig = null)
		{
			PopupData data = ShowInput(title, doneCallback, null, priority, doneText, null, inputFieldConfig);
			data.CancelText = null;
			Refresh();
			return data;
		}

		public string GetInputValue()
		{
			return mInputValue;
		}

		/// <summary>
		/// A server error: the message with the error code under it.
		/// </summary>
		public PopupData ShowServerErrorMessage(string title, string message, string errorCode, PopupButtonCallback callback = null, string buttonText = null)
		{
			string body = string.IsNullOrEmpty(errorCode) ? message : message + "\n(" + errorCode + ")";
			return ShowMessage(title, body, callback, buttonText, PopupPriority.ServerError, false);
		}

		/// <summary>
		/// Asks whether to spend amount of a hard currency (the default hard currency when
		/// currencyId is empty) on purchaseMode. Yes runs callback, which makes the purchase, when
		/// the balance covers amount; short of it, yes offers the gem pack that covers the rest, and
		/// callback runs once that pack is bought.
		/// </summary>
		public PopupData ShowHardCurrencyPurchasePrompt(string message, string purchaseMode, int amount, PopupButtonCallback callback, bool showClose, string title, WPAnalyticsManager.ProposalContext context = null, string currencyId = null, string yesText = null, string noText = null)
		{
			string body = message + "\n" + purchaseMode + ": " + amount + (string.IsNullOrEmpty(currencyId) ? string.Empty : " " + currencyId);
			PopupButtonCallback onYes = delegate
			{
				int balance = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(string.IsNullOrEmpty(currencyId) ? WPResourceData.HARD_CURRENCY : currencyId);
				if (balance >= amount)
				{
					callback();
				}
				else
				{
					StorePackOfferPopup.ShowCashPackOffer(amount - balance, purchaseMode, () => callback(), context);
				}
			};
			return ShowPrompt(title, body, onYes, null, yesText ?? LORNETIALocalization.Get("!!BUTTON_CONFIRM"), noText ?? LORNETIALocalization.Get("!!BUTTON_CANCEL"), PopupPriority.Normal, showClose);
		}

		public PopupData ShowNotEnoughSoftCurrency(string message, int cost, bool showClose, string title)
		{
			return ShowMessage(title, message + "\n" + cost, null, null, PopupPriority.Normal, showClose);
		}

		/// <summary>
		/// A short note that closes by itself after duration seconds.
		/// </summary>
		public PopupData ShowNotice(Vector3 position, string message, float duration)
		{
			transform.position = position;
			return Add(new PopupData { Title = string.Empty, Body = message, Duration = Mathf.Max(duration, 0.01f) });
		}

		/// <summary>
		/// A menu of buttons at position; a button runs its callback and closes the menu.
		/// </summary>
		public PopupData ShowNewContext(Vector3 position, NewButtonContext[] buttons)
		{
			transform.position = position;
			return Add(new PopupData { Title = string.Empty, Body = string.Empty, ContextButtons = buttons });
		}

		/// <summary>
		/// Takes a popup away unshown or closes it without a callback; false when it was not waiting.
		/// </summary>
		public bool RemovePopup(PopupData data)
		{
			if (!mPopups.Remove(data))
			{
				return false;
			}
			Refresh();
			return true;
		}

		/// <summary>
		/// Takes away what a tutorial put on the popup: input locks on its buttons.
		/// </summary>
		public void RemoveTutorialObjects()
		{
			InputLock.UnlockButtonInput(new GameObject[] { OkButton.gameObject, CancelButton.gameObject, CloseButton.gameObject });
		}

		public void OnClickOk()
		{
			PopupData current = Current;
			if (current != null)
			{
				mInputValue = Input.text;
				// The text field takes at most MaxLength characters.
				if (current.Input != null && current.Input.MaxLength > 0 && mInputValue.Length > current.Input.MaxLength)
				{
					mInputValue = mInputValue.Substring(0, current.Input.MaxLength);
				}
				Close(current, current.OkCallback);
			}
		}

		public void OnClickCancel()
		{
			PopupData current = Current;
			if (current != null)
			{
				Close(current, current.CancelCallback);
			}
		}

		public void OnClickClose()
		{
			PopupData current = Current;
			if (current != null)
			{
				Close(current, current.CloseCallback ?? current.CancelCallback);
			}
		}

		PopupData Add(PopupData data)
		{
			// A higher priority goes in front of lower ones, after those of its own priority.
			int index = mPopups.FindIndex(p => p.Priority < data.Priority);
			mPopups.Insert(index < 0 ? mPopups.Count : index, data);
			Refresh();
			return data;
		}

		void Close(PopupData data, PopupButtonCallback callback)
		{
			mPopups.Remove(data);
			popupFrame.hidePopupTween.Play();
			Refresh();
			if (callback != null)
			{
				callback();
			}
		}

		void Refresh()
		{
			foreach (GameObject button in mContextButtons)
			{
				Destroy(button);
			}
			mContextButtons.Clear();
			PopupData current = Current;
			bool show = current != null;
			Title.gameObject.SetActive(show);
			Body.gameObject.SetActive(show);
			OkButton.gameObject.SetActive(show && current.OkText != null);
			CancelButton.gameObject.SetActive(show && current.CancelText != null);
			CloseButton.gameObject.SetActive(show && current.ShowClose);
			Input.gameObject.SetActive(show && current.Input != null);
			TakeBackKey(show);
			if (!show)
			{
				return;
			}
			mShownTime = Time.realtimeSinceStartup;
			Title.text = current.Title;
			Body.text = current.Body;
			SetButtonText(OkButton, current.OkText);
			SetButtonText(CancelButton, current.CancelText);
			if (current.Input != null)
			{
				Input.text = current.Input.DefaultText;
			}
			if (current.ContextButtons != null)
			{
				for (int i = 0; i < current.ContextButtons.Length; i++)
				{
					NewButtonContext context = current.ContextButtons[i];
					Button button = MakeButton("SimplePopup_Context" + i);
					SetButtonText(button, context.Title);
					button.onClick.AddListener(() => Close(current, context.OnClickCallback));
					mContextButtons.Add(button.gameObject);
				}
			}
		}

		// While a popup is on show the back key is its own, taken last so that it comes before the
		// screen under it: it answers as the cancel button, else the close button, else waits.
		void TakeBackKey(bool show)
		{
			if (Singleton<BackButtonManager>.HasInstance)
			{
				Singleton<BackButtonManager>.Instance.RemoveBackCall(OnBackButton);
			}
			if (show)
			{
				Singleton<BackButtonManager>.Instance.AddBackCall(OnBackButton);
			}
		}

		void OnBackButton()
		{
			if (CancelButton.gameObject.activeSelf)
			{
				OnClickCancel();
			}
			else if (CloseButton.gameObject.activeSelf)
			{
				OnClickClose();
			}
		}

		static void SetButtonText(Button button, string text)
		{
			LORNETIATextMeshProUGUI label = button.GetComponentInChildren<LORNETIATextMeshProUGUI>();
			if (label != null && text != null)
			{
				label.text = text;
			}
		}
	}
}
