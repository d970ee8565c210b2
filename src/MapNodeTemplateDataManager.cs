using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class MapNodeTemplateDataManager : DataManager<MapNodeTemplateDataManager, MapNodeTemplateData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_MapNodeTemplates.json");
	}

	/// <summary>
	/// One row a node; the rows of one MapTemplateID (a league's ID) must be next to each other.
	/// </summary>
	protected override void ParseRows(List<object> jlist)
	{
		MapNodeTemplateData current = null;
		foreach (object row in jlist)
		{
			Dictionary<string, object> dict = row as Dictionary<string, object>;
			if (dict == null)
			{
				continue;
			}
			string id = TFUtils.LoadString(dict, "MapTemplateID", string.Empty);
			if (current == null || current.ID != id)
			{
				current = new MapNodeTemplateData();
				current.Populate(dict);
				AddToDatabase(current, dict, null);
			}
			current.AddNode(new MapNodeClass(dict, current.MapNodes.Count));
		}
	}
}
