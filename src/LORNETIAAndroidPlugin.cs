using System;
using UnityEngine;

/// <summary>
/// The app's version as the device's package manifest gives it: the name is the build's version,
/// the code is made from it (1.2.3 gives 10203).
/// </summary>
public static class LORNETIAAndroidPlugin
{
	public static string GetManifestVersionName()
	{
		return Application.version;
	}

	public static int GetManifestVersionCode()
	{
		int code = 0;
		string[] parts = Application.version.Split('.');
		for (int i = 0; i < 3; i++)
		{
			int part = 0;
			if (i < parts.Length)
			{
				int.TryParse(parts[i], out part);
			}
			code = code * 100 + part;
		}
		return code;
	}
}
