using System;
using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// One XP currency of the superstar level-up: how many the player holds and how many of them the
/// level-up uses, set with plus and minus between 0 and the amount held. Each unit is worth
/// currencyXPValue XP.
/// </summary>
public class RosterSuperstarXPSpinner : MonoBehaviour
{
	[SerializeField] private LORNETIATextMeshProUGUI val_Owned;
	[SerializeField] private LORNETIATextMeshProUGUI val_Used;
	public UITweenController OnUseTween;

	public CurrencyData currency { get; private set; }
	public int currencyXPValue { get; private set; }
	public int ownedAmount { get; private set; }

	int mUsedAmount;
	Action<RosterSuperstarXPSpinner> mOnChanged;

	/// <summary>
	/// Set by code without telling the listener; kept between 0 and the amount held.
	/// </summary>
	public int usedAmount
	{
		get { return mUsedAmount; }
		set
		{
			mUsedAmount = Mathf.Clamp(value, 0, ownedAmount);
			val_Used.text = mUsedAmount.ToString();
		}
	}

	public int XPValue
	{
		get { return usedAmount * currencyXPValue; }
	}

	public void Populate(CurrencyData _currency, Action<RosterSuperstarXPSpinner> onChanged)
	{
		currency = _currency;
		currencyXPValue = JaegerXPCurrencyValuesDataManager.Instance.CalcXPValue(currency);
		mOnChanged = onChanged;
		RefreshOwnedAmount();
		usedAmount = 0;
	}

	public void RefreshOwnedAmount()
	{
		ownedAmount = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currency.ID);
		val_Owned.text = ownedAmount.ToString();
		usedAmount = mUsedAmount;
	}

	public void OnClickPlus()
	{
		Change(1);
	}

	public void OnClickMinus()
	{
		Change(-1);
	}

	void Change(int delta)
	{
		int before = usedAmount;
		usedAmount = before + delta;
		if (usedAmount != before && mOnChanged != null)
		{
			mOnChanged(this);
		}
	}
}
