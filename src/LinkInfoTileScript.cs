/*
 * Fills a link tile's name and description with localized text looked up by key, and its icon with
 * a sprite loaded by resource path.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LinkInfoTileScript : MonoBehaviour
{
    [SerializeField] private LORNETIATextMeshProUGUI LinkName;
    [SerializeField] private LORNETIATextMeshProUGUI LinkDesc;
    [SerializeField] private Image LinkIcon;

	/// <summary>
	/// A null argument skips its field, which keeps whatever it showed before.
	/// </summary>
	public void Populate(string linkName, string linkDesc, string linkIcon)
	{
        if(linkName != null)
            LinkName.text = LORNETIALocalization.Get(linkName);
        if(linkDesc != null)
            LinkDesc.text = LORNETIALocalization.Get(linkDesc);
        if(linkIcon != null)
            LinkIcon.sprite = LORNETIAResourceManager.Instance.LoadResource(linkIcon, typeof(Sprite)) as Sprite;
    }
}
