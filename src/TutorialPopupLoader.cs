using MisaFen;
using UnityEngine;

/// <summary>
/// Keeps the tutorial panel: made once from the "UI/Tutorial/TutorialPanel" prefab, or as a bare
/// panel when there is none, and kept across scenes.
/// </summary>
public class TutorialPopupLoader : Singleton<TutorialPopupLoader>
{
	public const string PANEL_PATH = "UI/Tutorial/TutorialPanel";

	private TutorialPanel mPanel;

	public TutorialPanel GetController()
	{
		if (mPanel == null)
		{
			GameObject prefab = Resources.Load<GameObject>(PANEL_PATH);
			GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("TutorialPanel");
			go.transform.SetParent(transform, false);
			mPanel = go.GetComponent<TutorialPanel>() ?? go.AddComponent<TutorialPanel>();
		}
		return mPanel;
	}
}
