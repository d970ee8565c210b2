/*
 * Points the data manager base at Blueprints/db_RBEPointMethods.json for the RBE point methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MisaFen;
using UnityEngine;

public class RBEPointMethodDataManager : DataManager<RBEPointMethodDataManager, RBEPointMethodData>
{
	protected override string BuildFilePath()
	{
		return Path.Combine("Blueprints", "db_RBEPointMethods.json");
	}
}
