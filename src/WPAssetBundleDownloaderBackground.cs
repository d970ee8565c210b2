using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The picture behind the start-up's download panel; the connect screen removes it once the
/// session is ready.
/// </summary>
public class WPAssetBundleDownloaderBackground : MonoBehaviour
{
	public Image background;
}
