/// <summary>
/// Holds one grab-bag pool row: an item ID plus low and high range values read from a dictionary.
/// It can turn that ID into an inventory item by searching poster, currency, skin and then weapon
/// data, and the first table that knows the key wins.
/// </summary>
public class GrabBagPoolData : MisaFen.LoadableData {

	// Constructor...

	public GrabBagPoolData() {
	}


	// Data items...
	private int _SoftCurrencyLow;
	private int _SoftCurrencyHigh;
	private int _TokenLow;
	private int _TokenHigh;
	private int _TPPostersLow;
	private int _TPPostersHigh;
	private int _SSPostersHigh;
	
	public string ItemID {
		get { return ID; }
	}

	public int SoftCurrencyLow {
		get { return _SoftCurrencyLow; }
	}

	public int SoftCurrencyHigh {
		get { return _SoftCurrencyHigh; }
	}

	public int TokenLow {
		get { return _TokenLow; }
	}

	public int TokenHigh {
		get { return _TokenHigh; }
	}

	public int TPPostersLow {
		get { return _TPPostersLow; }
	}

	public int TPPostersHigh {
		get { return _TPPostersHigh; }
	}

	public int SSPostersHigh {
		get { return _SSPostersHigh; }
	}


	// OVERRIDES

	public override void Populate(System.Collections.Generic.Dictionary<string, object> dict) {
		// The ID load passes no default, while every integer field falls back to 0 when its key is
		// absent.
		ID = MisaFen.TFUtils.LoadString(dict, "ItemID" );
		_SoftCurrencyLow = MisaFen.TFUtils.LoadInt(dict, "SoftCurrencyLow" , 0);
		_SoftCurrencyHigh = MisaFen.TFUtils.LoadInt(dict, "SoftCurrencyHigh" , 0);
		_TokenLow = MisaFen.TFUtils.LoadInt(dict, "TokenLow", 0);
		_TokenHigh = MisaFen.TFUtils.LoadInt(dict, "TokenHigh", 0);
		_TPPostersLow = MisaFen.TFUtils.LoadInt(dict, "TPPostersLow", 0);
		_TPPostersHigh = MisaFen.TFUtils.LoadInt(dict, "TPPostersHigh", 0);
		_SSPostersHigh = MisaFen.TFUtils.LoadInt(dict, "SSPostersHigh", 0);

	}
		
	public InventoryItem GenerateInventoryItem(){
		// Only the text before the first colon is used as the lookup key, e.g. "posterA:3"
		// searches "posterA".
		string[] split = ItemID.Split(':');
		string idToSearch = split.Length > 0 ? split[0] : ItemID;
		// An empty key, as from an ID that starts with a colon, yields no item.
		if (string.IsNullOrEmpty(idToSearch)){
			return null;
		}
		// The order matters when a key exists in several tables: posters win over currencies, then
		// skins, then weapons.
		PosterData posterData = MisaFen.DataManagerCore<PosterDataManager, PosterData>.Instance.GetData(idToSearch);
		if (posterData != null){
			return new InventoryItem(posterData);
		}
		CurrencyData currencyData = MisaFen.DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(idToSearch);
		if (currencyData != null){
			return new InventoryItem(currencyData);
		}
		SkinData skinData = MisaFen.DataManagerCore<SkinDataManager, SkinData>.Instance.GetData(idToSearch);
		if (skinData != null){
			return new InventoryItem(skinData);
		}
		WeaponData weaponData = MisaFen.DataManagerCore<WeaponDataManager, WeaponData>.Instance.GetData(idToSearch);
		if (weaponData != null){
			return new InventoryItem(weaponData);
		}
		// Null when none of the four tables knows the key.
		return null;
	}
}
