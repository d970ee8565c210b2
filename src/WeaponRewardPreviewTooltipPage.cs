/*
 * Fills one page of the weapon reward preview: the weapon name, a level label and its colour, and
 * the effect descriptions of a WeaponItem built at level 1 or at max level, depending on
 * showAtMax.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WeaponRewardPreviewTooltipPage : MonoBehaviour
{
    public LORNETIATextMeshProUGUI val_WeaponName;
    public LORNETIATextMeshProUGUI val_WeaponLevel;
    public Color baseLevelColor;
    public Color maxLevelColor;
    public LORNETIATextMeshProUGUI val_EffectList;
    public LORNETIATextMeshProUGUI[] weaponDescs;
    public GameObject[] weaponDesc_Roots;

    public void Populate(WeaponData weaponData, bool showAtMax = false)
    {
        //set values (same for both pages)
        val_WeaponName.text = weaponData.Name;

        //set values (different for each page)
        val_WeaponLevel.text = !showAtMax ? MisaFen.LORNETIALocalization.Get("!!LV") + "1" : MisaFen.LORNETIALocalization.Get("!!MAX_LV");
        val_WeaponLevel.color = !showAtMax ? baseLevelColor : maxLevelColor;
        // The max-level item is built with the XP needed to reach MaxLevel on the weapon's XP
        // curve, while the base item starts at 0 XP.
        WeaponItem weapon = !showAtMax ? new WeaponItem(weaponData.ID, 0, -1, false) 
            : new WeaponItem(weaponData.ID, MisaFen.DataManagerCore<WeaponLevelDataManager, WeaponLevelData>.Instance.GetXPToReachLevel(weaponData.MaxLevel, weaponData.XpCurve), -1, false);
        val_EffectList.text = weapon.GetAllEffectDescriptions(-1);

    }
}
