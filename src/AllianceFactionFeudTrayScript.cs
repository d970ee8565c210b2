using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// Tray on the faction home showing the running feud, or the last one when none runs: its name,
/// the time left and the faction's rank.
/// </summary>
public class AllianceFactionFeudTrayScript : MonoBehaviour
{
	[SerializeField]
	private LORNETIATextMeshProUGUI val_FeudName;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_TimeLeft;

	[SerializeField]
	private LORNETIATextMeshProUGUI val_Rank;

	// v2_consts: the r14 feud texts are used for the labels.
	public void Populate(bool v2_consts)
	{
		FactionFeudManager manager = Singleton<FactionFeudManager>.Instance;
		FactionFeudData feud = manager.curFactionFeud ?? manager.prevFactionFeud;
		if (feud == null)
		{
			return;
		}
		val_FeudName.text = feud.Name;
		if (manager.curFactionFeud != null)
		{
			val_TimeLeft.text = manager.warTimeLeftInFeudInString;
		}
		else
		{
			val_TimeLeft.text = LORNETIALocalization.Get(v2_consts ? "!!FF_ENDED_V2" : "!!FF_ENDED");
		}
		int rank = manager.GetMyFactionRank();
		val_Rank.text = rank > 0 ? "#" + rank : "-";
	}
}
