using System;
using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// One row of a blueprint table. Populate fills it from the row's columns; ID is the key that
	/// the data manager files it under.
	/// </summary>
	public class LoadableData
	{
		public string ID { get; set; }

		// The base row only knows its ID; tables override this to read their own columns.
		public virtual void Populate(Dictionary<string, object> dict)
		{
			ID = TFUtils.LoadString(dict, "ID", ID);
		}
	}
}
