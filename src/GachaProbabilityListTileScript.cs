/*
 * Holds the label and drop-rate text fields of one probability list row.
 */
using UnityEngine;
using TMPro;

public class GachaProbabilityListTileScript : MonoBehaviour
{
    public LORNETIATextMeshProUGUI DescriptionText;
    public LORNETIATextMeshProUGUI DropRateText;
}
