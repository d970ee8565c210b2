using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing the player's injured superstars, one row each ("InjuredSS_0", ...), to ask the
/// faction for help healing one of them.
/// </summary>
public class FactionRequestHelpController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_faction_requestHelp";

	[SerializeField]
	private Transform listRoot;

	private List<WrestlerItem> injured = new List<WrestlerItem>();

	private List<GameObject> rows = new List<GameObject>();

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		SetTitle("!!FACTION_REQUEST_HELP");
		Transform parent = listRoot != null ? listRoot : transform;
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (wrestler.CalculateIsInjured())
			{
				GameObject row = new GameObject("InjuredSS_" + injured.Count);
				row.transform.SetParent(parent, false);
				row.AddComponent<LORNETIATextMeshProUGUI>().text = wrestler.Form.Name;
				row.AddComponent<Button>();
				injured.Add(wrestler);
				rows.Add(row);
			}
		}
		return base.PushRoutine(info);
	}

	public GameObject GetInjuredSS(int index)
	{
		return index >= 0 && index < rows.Count ? rows[index] : null;
	}

	/// <summary>
	/// Whether the superstar that the tutorial points at, the first listed, is still injured.
	/// </summary>
	public bool IsTUT_SS_StillInjured()
	{
		return injured.Count > 0 && injured[0].CalculateIsInjured();
	}
}
