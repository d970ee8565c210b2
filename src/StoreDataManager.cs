using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

public class StoreDataManager : DataManager<StoreDataManager, StoreData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_Store.json");
	}

	public bool ContainsKey(string _id)
	{
		return GetData(_id, true) != null;
	}

	// The package sold as this app store product, or null.
	public StoreData GetDataByProductID(string _productID)
	{
		if (string.IsNullOrEmpty(_productID))
		{
			return null;
		}
		return GetDatabase().Find(d => d.ProductID == _productID);
	}

	// The cash packs shown in the currency store at this time.
	public List<StoreData> GetActiveDataForCurrencyStore(DateTime _time)
	{
		return GetDatabase().FindAll(d => d.ShowInCurrencyStore && !string.IsNullOrEmpty(d.ProductID) && d.IsActive(_time));
	}
}
