using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The art of a priced button: its name, its price text and price icon, and one price line per
/// currency when it costs more than one. The host reads these back from the fields.
/// </summary>
public class UIButtonArtSpawner : MonoBehaviour
{
	public Button button;
	public LORNETIATextMeshProUGUI nameText;
	public LORNETIATextMeshProUGUI priceText;
	public Image priceIcon;

	// The lines of a multi-currency price: text, icon and currency each.
	public List<string> multiPriceTexts = new List<string>();
	public List<Sprite> multiPriceIcons = new List<Sprite>();
	public List<CurrencyData> multiPriceCurrencies = new List<CurrencyData>();

	// The currency the single price is in, when it was set from one.
	public CurrencyData priceCurrency;

	public float iconScale = 1f;

	public void UpdateButtonName(string name)
	{
		if (nameText != null)
		{
			nameText.text = name != null && name.StartsWith("!!") ? LORNETIALocalization.Get(name) : name;
		}
	}

	public void UpdateButtonPriceText(string price)
	{
		multiPriceTexts.Clear();
		if (priceText != null)
		{
			priceText.text = price;
		}
	}

	/// <summary>
	/// A null sprite hides the icon.
	/// </summary>
	public void UpdateButtonPriceIcon(Sprite sprite)
	{
		priceCurrency = null;
		if (priceIcon != null)
		{
			priceIcon.sprite = sprite;
			priceIcon.gameObject.SetActive(sprite != null);
		}
	}

	/// <summary>
	/// The icon of a currency is loaded by the currency's ID; the currency is kept for the host.
	/// </summary>
	public void UpdateButtonPriceIconByCurrencyData(CurrencyData currency)
	{
		priceCurrency = currency;
		if (priceIcon != null)
		{
			priceIcon.gameObject.SetActive(currency != null);
			if (currency != null)
			{
				priceIcon.sprite = Resources.Load<Sprite>("UI/Currency/" + currency.ID);
			}
		}
	}

	public void UpdateIconScale(float scale)
	{
		iconScale = scale;
		if (priceIcon != null)
		{
			priceIcon.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	public void UpdateButtonInteractivity(bool interactable)
	{
		if (button == null)
		{
			button = GetComponentInChildren<Button>();
		}
		if (button != null)
		{
			button.interactable = interactable;
		}
	}

	/// <summary>
	/// The three lists go together by index; the single price text shows them joined.
	/// </summary>
	public void UpdateMultiPurchaseData(List<string> costs, List<Sprite> sprites, List<CurrencyData> currencies)
	{
		multiPriceTexts = new List<string>(costs);
		multiPriceIcons = sprites != null ? new List<Sprite>(sprites) : new List<Sprite>();
		multiPriceCurrencies = currencies != null ? new List<CurrencyData>(currencies) : new List<CurrencyData>();
		if (priceText != null)
		{
			priceText.text = string.Join(" + ", costs.ToArray());
		}
	}

	/// <summary>
	/// Makes this button look like another, for the tutorial's copy of a highlighted button.
	/// </summary>
	public void UpdateToDuplicate(UIButtonArtSpawner other)
	{
		if (nameText != null && other.nameText != null)
		{
			nameText.text = other.nameText.text;
		}
		if (priceText != null && other.priceText != null)
		{
			priceText.text = other.priceText.text;
		}
		if (priceIcon != null && other.priceIcon != null)
		{
			priceIcon.sprite = other.priceIcon.sprite;
			priceIcon.gameObject.SetActive(other.priceIcon.gameObject.activeSelf);
		}
		priceCurrency = other.priceCurrency;
		multiPriceTexts = new List<string>(other.multiPriceTexts);
		multiPriceIcons = new List<Sprite>(other.multiPriceIcons);
		multiPriceCurrencies = new List<CurrencyData>(other.multiPriceCurrencies);
		UpdateIconScale(other.iconScale);
		if (other.button != null)
		{
			UpdateButtonInteractivity(other.button.interactable);
		}
	}
}
