/*
 * Tooltip that warns a team is too weak. It reads a message key, a current name and two power
 * values from the screen info, shows the localized message with "<val1>" replaced by the name, and
 * shows both power values as numbers.
 */
using TMPro;
using UnityEngine;

public class WeakWarningTooltip : MonoBehaviour, UIToolTipScreen
{
    public LORNETIATextMeshProUGUI val_WeakMessage;
    public LORNETIATextMeshProUGUI val_CurrentName;
    public LORNETIATextMeshProUGUI val_CurrentPower;
    public LORNETIATextMeshProUGUI val_RecommendedPower;

    public void Populate(UIScreen.ScreenInfo info)
    {
        string msgKey = info.TryGet<string>("message");
        string currName = info.TryGet<string>("currName");
        int currPower = info.TryGet<int>("currPower");
        int recommendedPower = info.TryGet<int>("recommendedPower");

        val_WeakMessage.text = MisaFen.LORNETIALocalization.Get(msgKey).Replace("<val1>", currName);
        val_CurrentName.text = currName;
        val_CurrentPower.text = currPower.ToString();
        val_RecommendedPower.text = recommendedPower.ToString();

    }
}
