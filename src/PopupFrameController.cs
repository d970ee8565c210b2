using System;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

/// <summary>
/// The frame of a popup: its title bar and close button around the popup's content. Made by
/// CreatePopupFrame under the popup's frame root from the "frontEnd_popup_frame" prefab (a bare
/// frame where there is none), with the content moved into it. The close button calls
/// onClickClose.
/// </summary>
public class PopupFrameController : MonoBehaviour
{
	public const string PREFAB_NAME = "frontEnd_popup_frame";

	public LORNETIATextMeshProUGUI TitleText;
	public Button buttonClose;
	// Where the content goes; the frame itself when unset.
	public GameObject contentAttach;
	public UITweenController showPopupTween;

	public GameObject contentRoot;
	public Action onClickClose;

	public static PopupFrameController CreatePopupFrame(GameObject frameRoot, GameObject contentRoot, string title)
	{
		GameObject prefab = UIPrefabs.GetPrefab(PREFAB_NAME);
		GameObject go;
		if (prefab != null)
		{
			go = frameRoot.InstantiateAsChild(prefab);
		}
		else
		{
			go = new GameObject(PREFAB_NAME);
			go.transform.SetParent(frameRoot.transform, false);
		}
		PopupFrameController frame = go.GetComponent<PopupFrameController>();
		if (frame == null)
		{
			frame = go.AddComponent<PopupFrameController>();
		}
		if (frame.showPopupTween == null)
		{
			frame.showPopupTween = go.AddComponent<UITweenController>();
		}
		if (frame.buttonClose != null)
		{
			frame.buttonClose.onClick.AddListener(frame.OnClickClose);
		}
		frame.contentRoot = contentRoot;
		if (contentRoot != null)
		{
			GameObject attach = frame.contentAttach != null ? frame.contentAttach : go;
			contentRoot.transform.SetParent(attach.transform, false);
		}
		frame.ChangeTitleText(title);
		return frame;
	}

	/// <summary>
	/// A text key ("!!...") shows in the current language, any other text as it is.
	/// </summary>
	public void ChangeTitleText(string title)
	{
		if (TitleText == null)
		{
			return;
		}
		string text = title ?? string.Empty;
		TitleText.text = text.StartsWith("!!") ? LORNETIALocalization.Get(text) : text;
	}

	public void OnClickClose()
	{
		if (onClickClose != null)
		{
			onClickClose();
		}
	}
}
