using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// One line of the superstar enhance popup: what the enhancement gives, with its icon.
/// </summary>
public class EnhanceInfoTileController : MonoBehaviour
{
	[SerializeField] private Image Icon;
	[SerializeField] private LORNETIATextMeshProUGUI val_Title;
	[SerializeField] private LORNETIATextMeshProUGUI val_Body;

	/// <summary>
	/// A null icon hides the icon image.
	/// </summary>
	public void Populate(Sprite icon, string title, string body)
	{
		Icon.sprite = icon;
		Icon.gameObject.SetActive(icon != null);
		val_Title.text = title;
		val_Body.text = body;
	}
}
