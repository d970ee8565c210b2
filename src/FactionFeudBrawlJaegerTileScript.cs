/*
 * Fills one wrestler tile, showing a boost marker when the wrestler's form has any active feud
 * boost and a health bar only when it is below full HP.
 */
#pragma warning disable 649 // Always Null, set in inspector
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class FactionFeudBrawlJaegerTileScript : MonoBehaviour
{
    public GameObject boostIndicatorObj;
    public GameObject healthBarObj;
    public Image healthBarFill;
    
    public void Populate(WrestlerItem wrestler)
    {
        bool hasBoost = DataManagerCore<BoostDataManager, BoostData>.Instance.GetActiveBoosts(wrestler.Form, MatchMode.FF).Count > 0;
        boostIndicatorObj.SetActive(hasBoost);

        int currentHP = wrestler.CalculateCurrentHP();
        if (currentHP < wrestler.HP)
        {
            // The fill is the fraction of HP left, so 30 of 120 gives 0.25, clamped to the 0 to 1
            // range.
            healthBarFill.fillAmount = Mathf.Clamp01((float)currentHP / (float) wrestler.HP);
            healthBarObj.SetActive(true);
        }
        else
        {
            healthBarObj.SetActive(false);
        }
    }
}
