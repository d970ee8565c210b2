/*
 * Shows or hides a slot's black fade and moves it in sibling order so it draws behind the slot's
 * wrestler tile.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using MisaFen;
using MisaFen.Localization;
using MisaFen.Internal;

public class PVPOffensiveSSSlot : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every slot instance.
    /// </summary>
    public static int SelectedSlot;
    public int Slot;
    public Image BlackFadeGroup;
    public GameObject WrestlerTileObj;

    public void ShowBlackFade(bool show)
    {
        // Takes the first WrestlerTileScript under the parent and places the fade one index ahead
        // of it, so earlier-drawn UI sits behind the tile.
        var wrestlerTileScript = transform.parent.GetComponentInChildren<WrestlerTileScript>();
        var blackFadeIndex = wrestlerTileScript.transform.GetSiblingIndex();
        BlackFadeGroup.transform.SetSiblingIndex(blackFadeIndex - 1);
        BlackFadeGroup.gameObject.SetActive(show);
    }
}
