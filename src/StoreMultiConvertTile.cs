/*
 * Holds inspector references to one item image and its description text, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

public class StoreMultiConvertTile : MonoBehaviour
{
    public Image    ItemImage;
    public LORNETIATextMeshProUGUI    ItemDescription;
}
