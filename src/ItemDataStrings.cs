/*
 * Parses a reward or cost string into a currency ID and an amount whenever Data is set, asking the
 * data managers for that currency's data along the way; IsValid and GetCurrencyData read the
 * parsed result.
 */
using UnityEngine;
using System;
using MisaFen;

public class ItemDataStrings
{
	private string _Data;
	private LoadableData parent;

	public const string DEFAULT_CURRENCY = "SoftCurrency";
	public const string INVALID_CURRENCY = "Invalid";

    /** Charater strings delimit moves' arguments. */
    public static char[] arg_separator = new char[]{','};
    /** Character strings delimit each argument's data fields. */
    public static char[] param_separator = new char[]{':'};

    public ItemDataStrings(LoadableData parent, string _item_data_string)
	{
		this.parent = parent;
		Data = _item_data_string;

		//ensure we have the data for this currency
		CurrencyDataManager.Instance.GetData(CurrencyID);
	}

	public string Data
	{
		get
		{
			return _Data;
		}
		set
		{
			// The raw string is kept as given for the getter; only the trimmed copy is parsed.
			_Data = value;
			string str = _Data.Trim();
			string[] delimitt = str.Split(':');
			int itemAmount = 0;
			// "Gems:5" gives Gems and 5; "Gems:x" keeps Gems with amount 1 when its currency data
			// exists, and otherwise becomes Invalid.
			if (delimitt.Length >= 2)
			{
				//[ItemID]:[Amount]
				if (Int32.TryParse(delimitt[1], out itemAmount))
				{
					CurrencyAmount = itemAmount;
					CurrencyID = delimitt[0].Trim();

					parent.GetData<CurrencyDataManager, CurrencyData>(CurrencyID, false);
				}
				else
				{
					//just [ItemID]
					CurrencyID = delimitt[0].Trim();
					CurrencyData data = CurrencyDataManager.Instance.GetData(CurrencyID);
					if (data != null)
					{
						CurrencyAmount = 1;
					}
					else
					{
						CurrencyID = INVALID_CURRENCY;
					}
				}
			}
			else
			{
				//[Amount] or [ItemID]
				CurrencyID = DEFAULT_CURRENCY;
				//[Amount]
				if (Int32.TryParse(delimitt[0], out itemAmount))
				{
					// A bare number such as "25" is an amount of DEFAULT_CURRENCY.
					CurrencyAmount = itemAmount;
				}
				//[ItemID]
				else if (!string.IsNullOrEmpty(delimitt[0]))
				{
					CurrencyID = delimitt[0];
					CurrencyAmount = 1;
					
					parent.GetData<CurrencyDataManager, CurrencyData>(CurrencyID, false);
				}
				//Invalid because both fails
				else
				{
					// An empty string ends here as Invalid with amount 0.
					CurrencyID = INVALID_CURRENCY;
					CurrencyAmount = 0;
				}
			}
		}
	}

	public string CurrencyID { get; private set;}

	public int CurrencyAmount { get; private set;}

    public bool IsValid()
    {
        // False for a null or empty ID and for the Invalid marker set by the Data setter.
        return !string.IsNullOrEmpty(CurrencyID) && CurrencyID != INVALID_CURRENCY;
    }

    public CurrencyData GetCurrencyData()
    {
        return CurrencyDataManager.Instance.GetData(CurrencyID);
    }
}
