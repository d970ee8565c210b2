using System;
using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// One row of a blueprint table. Populate fills it from the row's columns; ID is the key that
	/// the data manager files it under.
	/// </summary>
	public partial class LoadableData
	{
		public string ID { get; set; }

		// The data manager that the row belongs to, when it was made outside the manager's own
		// parsing.
		protected object Parent;

		// The base row only knows its ID; tables override this to read their own columns.
		public virtual void Populate(Dictionary<string, object> dict)
		{
			ID = TFUtils.LoadString(dict, "ID", ID);
		}

		public void SetParent(object dataManager)
		{
			Parent = dataManager;
		}

		/// <summary>
		/// A row of another table that this row refers to; with allowNull false an unknown id is
		/// logged.
		/// </summary>
		public D GetData<M, D>(string id, bool allowNull = false)
			where M : DataManagerCore<M, D>
			where D : LoadableData
		{
			return DataManagerCore<M, D>.Instance.GetData(id, allowNull);
		}
	}
}
