using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's build settings: its bundle id and the address of its server (the stand-in in this
/// build), and reading a shipped JSON file by path or URL.
/// </summary>
public static class SQSettings
{
	public static string SERVER_URL = "http://localhost.gameserver/";

	public static string BundleIdentifier
	{
		get
		{
			return Application.identifier;
		}
	}

	/// <summary>
	/// The text of the JSON file at path, which may be a file:// URL; empty when it is not there.
	/// </summary>
	public static string getJsonPath(string path)
	{
		string file = path.StartsWith("file://") ? new Uri(path).LocalPath : path;
		return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
	}
}
