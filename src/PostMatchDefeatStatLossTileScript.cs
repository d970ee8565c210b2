/*
 * Fills one stat-loss row from a reward entry. It looks up currency data by the entry's item ID
 * and, when found, activates the row and shows the currency icon, name and amount.
 */
using DG.Tweening;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchDefeatStatLossTileScript : MonoBehaviour
{
	[SerializeField] public Image val_StatLossIcon;
	[SerializeField] public LORNETIATextMeshProUGUI val_StatLossName;
	[SerializeField] public LORNETIATextMeshProUGUI val_StatLossQty;

	public void Populate(RewardEntry _re)
	{
		CurrencyData curData = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(_re.GetItemID());
		// An unknown item ID leaves the row untouched and inactive if it started so.
		if(curData != null)
		{
			gameObject.SetActive(true);
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(curData.IconTexture, val_StatLossIcon);
			val_StatLossName.text = curData.CurrencyName;
			val_StatLossQty.text = _re.Amount.ToString();
		}
	}
}
