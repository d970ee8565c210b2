using System;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A node on the cylinder map: it shows its quest's state, and a tap on it opens the quest's info.
/// </summary>
public class MapCylinderNodeScript : MonoBehaviour, IPointerClickHandler
{
	// The node last tapped; the quest info places its click effect over it.
	public static MapCylinderNodeScript ClickedTile;

	public MapNodeClass MapNodeData;
	public MapPackage Package;
	public GameObject LockedObj;
	public GameObject CompletedObj;
	public GameObject RequiredItemGroup;
	public LORNETIATextMeshProUGUI RequiredItemText;
	public Image RequiredItemImage;
	public LORNETIATextMeshProUGUI LevelText;

	int mDifficulty;

	public void Populate(MapNodeClass node, int difficulty)
	{
		MapNodeData = node;
		mDifficulty = difficulty;
		Refresh();
		name = node.Quest != null ? node.Quest.ID : node.NodeID;
	}

	public void Refresh()
	{
		MapNodeData.Refresh(mDifficulty);
		if (LockedObj != null)
		{
			LockedObj.SetActive(MapNodeData.ProgressionStatus == MapProgression.Locked);
		}
		if (CompletedObj != null)
		{
			CompletedObj.SetActive(MapNodeData.ProgressionStatus == MapProgression.Completed);
		}
		if (LevelText != null && MapNodeData.Quest != null)
		{
			LevelText.text = MapNodeData.Quest.LevelNo;
		}
		UpdateRequiredItem();
	}

	public void UpdateRequiredItem()
	{
		bool required = MapNodeData.Quest != null && MapNodeData.ProgressionStatus != MapProgression.Locked
			&& QuestDataManager.SetItemRequiredText(MapNodeData.Quest, mDifficulty, RequiredItemText, RequiredItemImage);
		if (RequiredItemGroup != null)
		{
			RequiredItemGroup.SetActive(required);
		}
	}

	public Color GetVFXColor(int index)
	{
		if (Package == null)
		{
			return Color.white;
		}
		Package.Init();
		return Package.GetVFXColor(MapNodeData.PathType, index);
	}

	/// <summary>
	/// Where the node shows on the screen, for effects drawn over it.
	/// </summary>
	public Vector3 GetProjectedUIPos()
	{
		Camera cam = Camera.main;
		return cam != null ? cam.WorldToScreenPoint(transform.position) : transform.position;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		ClickedTile = this;
		Singleton<MapCylinderController>.Instance.OnNodeClicked(this);
	}
}
