/*
 * A tile for one ticket currency, showing its icon loaded on demand, its name, the amount the
 * player holds from save data, and the localized description of the boost linked to that currency.
 * The three text properties read back what Populate wrote, so they return the labels as of the
 * last call.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using MisaFen;

public class FactionFeudTicketTypeTileScript : MonoBehaviour
{
    [SerializeField]
    private Image ticketIcon;

    [SerializeField]
    private LORNETIATextMeshProUGUI ticketAmount;

    [SerializeField]
    private LORNETIATextMeshProUGUI ticketName;
   
    [SerializeField]
    private LORNETIATextMeshProUGUI ticketBuffDesc;

    public CurrencyData currency { get; private set; }

    public string ticketNameText
    {
        get	{ 	return ticketName.text; }
    }
    public string ticketAmountText
	{
        get { return ticketAmount.text; }
    }
    public string ticketBuffDescText
	{
        get	{ 	return ticketBuffDesc.text; }
    }

        public void Populate( CurrencyData currency )
    {
        this.currency = currency;

        MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(currency.IconTexture, ticketIcon, null, null, false, true, null, 0.25f);

        ticketName.text = currency.CurrencyName;
        ticketAmount.text = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(currency.ID).ToString();

        BoostData boost = DataManagerCore< FactionFeudTokenBoostsDataManager, FactionFeudTokenBoostsData>.Instance.GetBoost(currency.ID);

        // A currency with no boost row, or with a row that has no boost, gets an empty
        // description.
        ticketBuffDesc.text = (boost != null) ? LORNETIALocalization.Get(boost.GetBoostDescription(true)) : string.Empty;
    }
}
