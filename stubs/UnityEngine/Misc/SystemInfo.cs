// Stand-in for the engine's facts about the device (SystemInfo), the handheld activity indicator,
// Graphics.Blit and CrashReport, answered from this machine. There is no graphics device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return Environment.OSVersion.Platform + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x86"); }
		}

		// The same on every run on this machine for this user.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static string graphicsDeviceVendor
		{
			get { return "None"; }
		}

		public static int graphicsMemorySize
		{
			get { return 0; }
		}
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	// The device's own busy spinner: shown or not, and its style.
	public static class Handheld
	{
		public static bool activityIndicatorShown;
		public static AndroidActivityIndicatorStyle activityIndicatorStyle = AndroidActivityIndicatorStyle.DontShow;

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
			activityIndicatorStyle = style;
		}

		public static void StartActivityIndicator()
		{
			activityIndicatorShown = activityIndicatorStyle != AndroidActivityIndicatorStyle.DontShow;
		}

		public static void StopActivityIndicator()
		{
			activityIndicatorShown = false;
		}
	}

	public static class Graphics
	{
		// Nothing is drawn, so there are no pixels to copy; the target becomes the active one.
		public static void Blit(Texture source, RenderTexture dest)
		{
			RenderTexture.active = dest;
		}
	}

	public sealed class CrashReport
	{
		public readonly DateTime time;
		public readonly string text;

		public CrashReport(DateTime time, string text)
		{
			this.time = time;
			this.text = text;
		}
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition)
			{
				throw new Exception(message ?? "Assertion failed");
			}
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
