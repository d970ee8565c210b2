/*
 * Drives a boost button's visuals by switching its icon and selection graphics on and off. Every
 * Image field is optional and is checked before use, and Unity's bool test also treats destroyed
 * objects as missing.
 */
using UnityEngine;
using MisaFen;

public class BoostsButtonScript : MonoBehaviour
{
    public UnityEngine.UI.Image BoostIcon;
    public UnityEngine.UI.Image SelectedStateGraphic;
    public UnityEngine.UI.Image PopupPointerGraphic;

    private bool mIsSelected = false;

    /// <summary>
    /// The selection graphics are not synced to the stored false state until ApplySelected runs, so
    /// call this to reset the button.
    /// </summary>
    public void SetDefault()
    {
        SetEmpty();
        mIsSelected = false;
        ApplySelected();
    }

    public void SetEmpty()
    {
        if (BoostIcon)
        {
            BoostIcon.gameObject.SetActive(false);
		}
	}

	public void Populate() {
        if (BoostIcon)
        {
            BoostIcon.gameObject.SetActive(true);
		}
	}

    public void PopulateLink(LinkBonusItem linkInfo)
    {
        Sprite logoIcon = (Sprite)LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadResource(linkInfo.link_logo, typeof(Sprite));
        PopulateIcon(logoIcon);
    }

    public void PopulateIcon(Sprite spr) 
    {
        if (BoostIcon)
        {
            // A missing sprite hides the icon instead of showing an empty image.
            if (spr)
            {
                BoostIcon.gameObject.SetActive(true);
                BoostIcon.sprite = spr;
            }
            else 
            {
                BoostIcon.gameObject.SetActive(false);
            }
        }
    }

    public void SetSelected(bool aSelected)
    {
        // Graphics are refreshed only when the state changes, so repeated calls with the same
        // value do nothing.
        if (mIsSelected != aSelected)
        {
            mIsSelected = aSelected;
            ApplySelected();
        }
    }

    private void ApplySelected()
    {
        if (SelectedStateGraphic)
        {
            SelectedStateGraphic.gameObject.SetActive(mIsSelected);
        }

        if (PopupPointerGraphic)
        {
            PopupPointerGraphic.gameObject.SetActive(mIsSelected);
        }
    }
}
