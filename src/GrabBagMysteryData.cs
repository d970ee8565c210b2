public class GrabBagMysteryData : MisaFen.LoadableData {
	public GrabBagMysteryData() {
	}
	
	public string TextureName { get; set; }
	public string Title { get; set; }
	public string Description { get; set; }
	
	public override void Populate(System.Collections.Generic.Dictionary<string, object> dict) { 
		ID = MisaFen.TFUtils.LoadLocalizedString(dict, "ID", string.Empty);
		// The path prefix is always added, so a missing TextureName still yields the folder path,
		// not an empty string.
		TextureName = "UI/GrabBagMysterySprites/" + MisaFen.TFUtils.LoadLocalizedString(dict, "TextureName", string.Empty);
		Title = MisaFen.TFUtils.LoadLocalizedString(dict, "Title", string.Empty);
		Description = MisaFen.TFUtils.LoadLocalizedString(dict, "Description", string.Empty);

		// Currency entries take their title from CurrencyData, overriding the localized Title
		// loaded above; if no CurrencyData matches, the loaded Title stays.
		if (ID == GrabBagInfo.PoolItemType.CurrencySoft.ToString()){
			UpdateDataFromCurrency("SoftCurrency");
		}
		else if (ID == GrabBagInfo.PoolItemType.CurrencyHard.ToString()){
			UpdateDataFromCurrency("HardCurrency");
		}
	}


	void UpdateDataFromCurrency(string currencyID){
		CurrencyData currencyData = MisaFen.DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(currencyID);

		if (currencyData != null){
			Title = currencyData.CurrencyName;
		}
	}

	/// <summary>
	/// Describes which side of a match an action updates.
	/// </summary>
	public enum AffectedPlayer
	{
		Both, //both players benefit from action
		Owner, //only the initiating player benefits from action
		Opponent, //only the opponent player benefits from action
		Custom, //Both player info may or may not be updated
	}
}
