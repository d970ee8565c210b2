using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MisaFen;
using TMPro;

/// <summary>
/// Picks the trainer of one of a superstar's trainer slots: a tile for each trainer row of the
/// other superstars the player holds, named "SSGroup:BuffID". Tapping one sets it in the slot.
/// </summary>
public class RosterSuperstarTrainersSelectController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_ss_trainers_select";
	const string infoWrestler = "wrestler";
	const string infoSlot = "slot";

	[SerializeField] GameObject TilePrefab;
	[SerializeField] GameObject TileRoot;

	WrestlerItem mWrestler;
	int mSlot;
	// The trainer row and the holding superstar's name of each tile, by tile name.
	Dictionary<string, TrainerData> mTrainers = new Dictionary<string, TrainerData>();
	Dictionary<string, string> mTrainerNames = new Dictionary<string, string>();
	Dictionary<string, GameObject> mTiles = new Dictionary<string, GameObject>();

	public static void Show(WrestlerItem wrestler, int slot)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoWrestler, wrestler);
		info.Add(infoSlot, slot);
		UIManager.Instance.QueuePush(PREFAB_NAME, info);
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mWrestler = info.TryGet<WrestlerItem>(infoWrestler);
		mSlot = info.TryGet<int>(infoSlot);
		SetTitle("!!SELECT_TRAINER");
		PopulateTiles();
		return base.PushRoutine(info);
	}

	void PopulateTiles()
	{
		TileRoot.transform.DestroyAllChildren();
		mTrainers.Clear();
		mTrainerNames.Clear();
		mTiles.Clear();
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		foreach (TrainerData trainer in DataManagerCore<TrainerDataManager, TrainerData>.Instance.GetDatabase())
		{
			WrestlerItem holder = resources.GetWrestlerBySSGroupID(trainer.SSGroup);
			if (holder == null || holder.Form.GroupID == mWrestler.Form.GroupID || trainer.trainerType == TrainerData.TrainerType.AI)
			{
				continue;
			}
			string key = trainer.SSGroup + ":" + trainer.BuffID;
			if (mTiles.ContainsKey(key))
			{
				continue;
			}
			GameObject tile = TileRoot.InstantiateAsChild(TilePrefab);
			tile.name = key;
			tile.SetActive(true);
			string name = LORNETIALocalization.Get(holder.Form.Name);
			LORNETIATextMeshProUGUI label = tile.GetComponentInChildren<LORNETIATextMeshProUGUI>();
			if (label != null)
			{
				label.text = name + " " + trainer.BuffID;
			}
			Button button = tile.GetComponent<Button>();
			if (button == null)
			{
				button = tile.AddComponent<Button>();
			}
			button.onClick.AddListener(() => OnClickTrainer(key));
			mTrainers[key] = trainer;
			mTrainerNames[key] = name;
			mTiles[key] = tile;
		}
	}

	/// <summary>
	/// The tile of a trainer ("SSGroup:BuffID") for the tutorial to point at, with the name of the
	/// superstar that trains; null when the list has no such tile.
	/// </summary>
	public GameObject GetOnBoardingTrainerTarget(string key, out string trainerSSName)
	{
		GameObject tile;
		if (mTiles.TryGetValue(key, out tile))
		{
			trainerSSName = mTrainerNames[key];
			return tile;
		}
		trainerSSName = null;
		return null;
	}

	/// <summary>
	/// Sets the trainer in the slot (after the trainers set before it) and closes.
	/// </summary>
	public void OnClickTrainer(string key)
	{
		TrainerData data = mTrainers[key];
		Trainer trainer = new Trainer(data.ID, 1, true, true);
		List<Trainer> trainers = mWrestler.Trainers;
		if (mSlot >= 0 && mSlot < trainers.Count)
		{
			trainers[mSlot] = trainer;
		}
		else
		{
			trainers.Add(trainer);
		}
		Singleton<PlayerInfoScript>.Instance.SaveWP();
		CloseScreen();
	}
}
