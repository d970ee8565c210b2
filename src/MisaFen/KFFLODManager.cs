using System;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The device's class: low end (less memory than LOW_END_MEMORY_MB, or the player's low-power
	/// choice, kept in PlayerPrefs "forceLowEndDevice"), its platform and how many cores it has.
	/// </summary>
	public static class KFFLODManager
	{
		public const int LOW_END_MEMORY_MB = 2048;
		public const int LOW_CPU_CORES = 4;
		public const string FORCE_LOW_END_KEY = "forceLowEndDevice";

		// The player's low-power choice; the power options screen sets it with the pref.
		public static bool forceLowEndDevice = PlayerPrefs.GetInt(FORCE_LOW_END_KEY, 0) == 1;

		/// <summary>
		/// Whether the hardware itself is low end, whatever the player chose.
		/// </summary>
		public static bool IsDeviceLowEnd()
		{
			return SystemInfo.systemMemorySize < LOW_END_MEMORY_MB;
		}

		public static bool IsLowEndDevice()
		{
			return forceLowEndDevice || IsDeviceLowEnd();
		}

		public static bool IsAndroidDevice()
		{
			return Application.platform == RuntimePlatform.Android;
		}

		public static bool IsLowCPUAny()
		{
			return IsLowEndDevice() || Environment.ProcessorCount < LOW_CPU_CORES;
		}

		public static bool IsHighCPU()
		{
			return !IsLowCPUAny();
		}

		// The asset folder of the device's class.
		public static string GetHiLowResFolderName()
		{
			return IsLowEndDevice() ? "lowres" : "hires";
		}
	}
}
