/*
 * Opens the link ID under a click on this text as a URL, using the world camera of the nearest
 * Canvas above it, and retries the lookup every frame until both the text and the camera are
 * found.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(LORNETIATextMeshProUGUI))]
public class HyperlinkController : MonoBehaviour, IPointerClickHandler
{
	private TMP_Text tmpText;
	private Camera cam;
	private bool Ready;
	public System.Action OnOpenCallback;

	public void Awake()
	{
		FindResources();
	}

	private void FindResources()
	{
		tmpText = gameObject.GetComponent<TMP_Text>();
		// The walk continues past a Canvas whose worldCamera is null and stops at the first
		// ancestor that supplies one.
		for (Transform t = gameObject.transform; (cam == null) && (t != null); t = t.parent)
		{
			Canvas canvas = t.gameObject.GetComponent<Canvas>();
			if (canvas != null)
			{
				cam = canvas.worldCamera;
			}
		}
		Ready = (tmpText != null) && (cam != null);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (Ready)
		{
			// Hit-tests the current mouse position rather than the event's position; -1 means no
			// link is under it.
			int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpText, Input.mousePosition, cam);
			if (linkIndex != -1)
			{ // was a link clicked?
				TMP_LinkInfo linkInfo = tmpText.textInfo.linkInfo[linkIndex];
				// open the link id as a url, which is the metadata we added in the text field
				Application.OpenURL(linkInfo.GetLinkID());
				if (OnOpenCallback != null)
				{
					OnOpenCallback();
				}
			}
		}
	}

	public void Update()
	{
		if(!Ready)
		{
			FindResources();
		}
		else if (tmpText != null)
		{
			// Kept on every frame so the text receives pointer raycasts and OnPointerClick fires.
			tmpText.raycastTarget = true;
		}
	}
}
