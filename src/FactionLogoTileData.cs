/*
 * Pairs a logo entry with a selection flag whose setter raises onTileSelected on every assignment,
 * and a tile view that mirrors that flag. The view subscribes to its current data's event in
 * Populate, unsubscribing from any earlier data and on destroy, and shows the manager's sprite or
 * has the logo loaded into the image when none is ready. Clicking a tile sets its data selected,
 * which fires the event back into the view.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class FactionLogoTileData : ScrollerDataBase
{
	private bool m_IsSelected;

	private FactionEditController parentController;

	public event Action<FactionLogoTileData> onTileSelected;

	public FactionLogoTileData(AllianceLogoData logoData, bool isSelected)
	{
		this.logoData = logoData;
		this.isSelected = isSelected;
	}

	public AllianceLogoData logoData
	{
		get;
		private set;
	}

	public bool isSelected
	{
		get
		{
			return m_IsSelected;
		}
		set
		{
			// The event fires even if the value is unchanged; the constructor's assignment raises
			// nothing, since no handler can be attached yet.
			m_IsSelected = value;
			if (this.onTileSelected != null)
			{
				this.onTileSelected(this);
			}
		}
	}
}
public class FactionLogoTileController : MonoBehaviour
{
	[SerializeField]
	private Image logoImage;

	[SerializeField]
	private GameObject selected;

	private FactionLogoTileData data;

	private void OnDestroy()
	{
		if (data != null)
		{
			data.onTileSelected -= onTileSelected;
		}
	}

	public void Populate(FactionLogoTileData data)
	{
		if (this.data != null)
		{
			this.data.onTileSelected -= onTileSelected;
		}
		this.data = data;
		this.data.onTileSelected += onTileSelected;
		Sprite sprite = MisaFen.DataManagerCore<AllianceLogoDataManager, AllianceLogoData>.Instance.GetSprite(this.data.logoData);
		if (sprite != null)
		{
			logoImage.overrideSprite = sprite;
		}
		else
		{
			logoImage.overrideSprite = null;
			MisaFen.DataManagerCore<AllianceLogoDataManager, AllianceLogoData>.Instance.LoadLogoIconFromODL(this.data.logoData, logoImage);
		}
		selected.SetActive(data.isSelected);
	}

	private void onTileSelected(FactionLogoTileData tileData)
	{
		if (data == tileData)
		{
			selected.SetActive(tileData.isSelected);
		}
	}

	public void OnClickTile()
	{
		data.isSelected = true;
	}
}
