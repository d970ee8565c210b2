using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The 3D map of a league: its quest nodes stand round a cylinder that turns to bring a quest to
/// the front. The map screen (MapCylinderStackController) populates it; a tapped node opens the
/// quest's info unless a quest is already selected.
/// </summary>
public class MapCylinderController : Singleton<MapCylinderController>
{
	public const string QUEST_INFO_SCREEN = "frontEnd_event_info";

	// Degrees between two nodes round the cylinder, and its radius.
	public float NodeAngleStep = 30f;
	public float CylinderRadius = 10f;

	public Transform Cylinder;
	public GameObject NodePrefab;
	public GameObject BossNodePrefab;
	public GameObject QuestClickVFX;
	public GameObject BossQuestClickVFX;

	// True while a quest's info or pre-match flow is open, so further taps are ignored.
	public bool QuestSelected;

	public bool IsActiveFor2DCanvas { get; private set; }

	public LeagueData CurrentLeague { get; private set; }

	public int CurrentDifficulty { get; private set; }

	public MapNodeTemplateData CurrentTemplate { get; private set; }

	// The fight card whose simulated result shows when the map next has focus.
	public FightCard ReservedFightCardResult { get; private set; }

	List<MapCylinderNodeScript> mNodes = new List<MapCylinderNodeScript>();
	Coroutine mMoveRoutine;

	public List<MapCylinderNodeScript> Nodes
	{
		get
		{
			return mNodes;
		}
	}

	/// <summary>
	/// Builds the league's nodes for the difficulty, each showing the player's progress.
	/// </summary>
	public void Populate(LeagueData league, int difficulty)
	{
		Clear();
		CurrentLeague = league;
		CurrentDifficulty = difficulty;
		QuestSelected = false;
		if (Cylinder == null)
		{
			Cylinder = new GameObject("Cylinder").transform;
			Cylinder.SetParent(transform, false);
		}
		CurrentTemplate = league == null ? null : DataManagerCore<MapNodeTemplateDataManager, MapNodeTemplateData>.Instance.GetData(league.ID, true);
		if (CurrentTemplate == null)
		{
			Debug.LogWarning("MapCylinderController: no map for league " + (league == null ? "null" : league.ID));
			return;
		}
		foreach (MapNodeClass node in CurrentTemplate.MapNodes)
		{
			GameObject prefab = node.IsBoss && BossNodePrefab != null ? BossNodePrefab : NodePrefab;
			GameObject go = prefab != null ? Cylinder.InstantiateAsChild(prefab) : new GameObject();
			// The node prefab may be a template kept switched off.
			go.SetActive(true);
			go.transform.SetParent(Cylinder, false);
			double angle = node.Index * NodeAngleStep * Math.PI / 180.0;
			go.transform.localPosition = new Vector3((float)Math.Sin(angle) * CylinderRadius, node.Height, -(float)Math.Cos(angle) * CylinderRadius);
			MapCylinderNodeScript script = go.GetComponent<MapCylinderNodeScript>();
			if (script == null)
			{
				script = go.AddComponent<MapCylinderNodeScript>();
			}
			script.Populate(node, difficulty);
			mNodes.Add(script);
		}
		SetActiveFor2DCanvas(true);
	}

	/// <summary>
	/// Reads the player's progress into every node again, after a quest was played or unlocked.
	/// </summary>
	public void Repopulate()
	{
		foreach (MapCylinderNodeScript node in mNodes)
		{
			node.Refresh();
		}
	}

	public void UpdateRequiredItemUI()
	{
		foreach (MapCylinderNodeScript node in mNodes)
		{
			node.UpdateRequiredItem();
		}
	}

	public void Clear()
	{
		foreach (MapCylinderNodeScript node in mNodes)
		{
			if (node != null)
			{
				Destroy(node.gameObject);
			}
		}
		mNodes.Clear();
		CurrentTemplate = null;
	}

	/// <summary>
	/// Shows or hides the map behind the 2D screens.
	/// </summary>
	public void SetActiveFor2DCanvas(bool active)
	{
		IsActiveFor2DCanvas = active;
		if (Cylinder != null)
		{
			Cylinder.gameObject.SetActive(active);
		}
	}

	public MapCylinderNodeScript GetQuestNode(string questId)
	{
		foreach (MapCylinderNodeScript node in mNodes)
		{
			if (node.MapNodeData.qid == questId)
			{
				return node;
			}
		}
		return null;
	}

	public GameObject GetQuestObject(string questId)
	{
		MapCylinderNodeScript node = GetQuestNode(questId);
		return node == null ? null : node.gameObject;
	}

	/// <summary>
	/// Turns the cylinder so that the quest's node faces the front, over duration seconds.
	/// </summary>
	public void StartCylinderMoveAnimation(string questId, float duration)
	{
		MapCylinderNodeScript node = GetQuestNode(questId);
		if (node == null || Cylinder == null)
		{
			return;
		}
		if (mMoveRoutine != null)
		{
			StopCoroutine(mMoveRoutine);
		}
		mMoveRoutine = StartCoroutine(MoveCylinder(-node.MapNodeData.Index * NodeAngleStep, duration));
	}

	IEnumerator MoveCylinder(float targetAngle, float duration)
	{
		// The turn takes the short way round: start is brought within 180 degrees of the target.
		float startAngle = Cylinder.localEulerAngles.y;
		float diff = (startAngle - targetAngle + 180f) % 360f;
		startAngle = targetAngle + (diff < 0f ? diff + 360f : diff) - 180f;
		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			Cylinder.localEulerAngles = new Vector3(0f, Mathf.Lerp(startAngle, targetAngle, Mathf.Clamp01(time / duration)), 0f);
			yield return null;
		}
		Cylinder.localEulerAngles = new Vector3(0f, targetAngle, 0f);
		mMoveRoutine = null;
	}

	/// <summary>
	/// Opens the tapped quest's info, or shows it in the info already open.
	/// </summary>
	public void OnNodeClicked(MapCylinderNodeScript node)
	{
		if (QuestSelected || node.MapNodeData.Quest == null)
		{
			return;
		}
		StartCylinderMoveAnimation(node.MapNodeData.qid, 0.3f);
		PVEQuestInfoTileScript info = Singleton<UIManager>.Instance.TryGetScreen<PVEQuestInfoTileScript>();
		if (info != null)
		{
			info.Init(node.MapNodeData);
			return;
		}
		UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
		screenInfo.Add(PVEQuestInfoTileScript.infoMapNodeData, node.MapNodeData);
		Singleton<UIManager>.Instance.QueuePush(QUEST_INFO_SCREEN, screenInfo);
	}

	public void ReserveSimFightCardResult(FightCard card)
	{
		ReservedFightCardResult = card;
	}

	/// <summary>
	/// Shows the reserved fight card result on the fight club screen, once.
	/// </summary>
	public void ShowReservedFightCardResult()
	{
		if (ReservedFightCardResult == null)
		{
			return;
		}
		Repopulate();
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(FightClubController.INFO_FIGHT_CARD, ReservedFightCardResult);
		ReservedFightCardResult = null;
		Singleton<UIManager>.Instance.QueuePush(FightClubController.prefabName, info);
	}
}
