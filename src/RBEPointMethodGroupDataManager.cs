/*
 * Reads RBE point method groups from Blueprints/db_RBEPointMethodGroups.json, with the point
 * method manager registered as a dependency.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class RBEPointMethodGroupDataManager : DataManager<RBEPointMethodGroupDataManager, RBEPointMethodGroupData>
{
	private RBEPointMethodGroupDataManager()
	{
		AddDependency(RBEPointMethodDataManager.Instance);
	}

	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_RBEPointMethodGroups.json");
	}
}
