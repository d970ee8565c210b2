using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// The stamp effect of abilities: before an ability changes the board, a stamp is put on every
/// block that it picked, one after another, and held for a moment so the player sees where it
/// lands. The trigger scripts take the stamps off (DestroyStampsOnBoard) as they act on each
/// block, and a destroyed block loses its stamps too. Abilities that act on the HUD (meters, pin
/// meter) get the same pause with a stamp on the HUD anchor, and their effect runs after it.
/// Also runs the board coroutines of the trigger scripts, which are not components.
/// </summary>
public class BattleHudAbilityEffectsController : Singleton<BattleHudAbilityEffectsController>
{
	// The stamp put on a block or HUD anchor; a plain object named "Stamp" when not set.
	public GameObject StampPrefab;
	public AudioClip StampSound;
	// The pause between two stamps and the hold after the last one.
	public float StampInterval = 0.05f;
	public float StampHoldTime = 0.4f;
	// Where the stamp of a HUD target goes, indexed by StampTargetEnum.
	public Transform[] NonBoardStampAnchors = new Transform[0];

	Dictionary<PZGameBlock, List<GameObject>> boardStamps = new Dictionary<PZGameBlock, List<GameObject>>();

	/// <summary>
	/// Stamps the blocks of the cells in order and holds them; the stamps stay until
	/// DestroyStampsOnBoard. With instant the stamps are put at once and nothing waits; silent
	/// plays no sound; with keepOldStamps earlier stamps on these blocks stay.
	/// </summary>
	public IEnumerator StampEffectSequenceCo(AbilityState abilityState, List<PZGameGridCell> gridCells, bool instant, bool silent = false, bool keepOldStamps = false)
	{
		if (gridCells == null)
		{
			yield break;
		}
		for (int i = 0; i < gridCells.Count; i++)
		{
			PZGameGridCell gridCell = gridCells[i];
			// The board may change between two stamps, so each cell is checked when its turn comes.
			if (gridCell == null || gridCell.block == null)
			{
				continue;
			}
			if (!keepOldStamps)
			{
				DestroyStampsOnBoard(gridCell.block);
			}
			List<GameObject> stamps;
			if (!boardStamps.TryGetValue(gridCell.block, out stamps))
			{
				stamps = new List<GameObject>();
				boardStamps[gridCell.block] = stamps;
			}
			stamps.Add(CreateStamp(gridCell.block.transform));
			if (!silent && StampSound != null)
			{
				Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(StampSound);
			}
			if (!instant && StampInterval > 0f)
			{
				yield return new WaitForSeconds(StampInterval);
			}
		}
		if (!instant && StampHoldTime > 0f)
		{
			yield return new WaitForSeconds(StampHoldTime);
		}
	}

	/// <summary>
	/// Takes the stamps off a block.
	/// </summary>
	public void DestroyStampsOnBoard(PZGameBlock block)
	{
		List<GameObject> stamps;
		if (block == null || !boardStamps.TryGetValue(block, out stamps))
		{
			return;
		}
		boardStamps.Remove(block);
		foreach (GameObject stamp in stamps)
		{
			if (stamp != null)
			{
				Destroy(stamp);
			}
		}
	}

	/// <summary>
	/// The number of blocks that carry a stamp.
	/// </summary>
	public int StampedBlockCount
	{
		get { return boardStamps.Count; }
	}

	/// <summary>
	/// Stamps the HUD target, holds it, takes it off and then calls callback with the values of
	/// the trigger script. amount is how much the ability takes from the target.
	/// </summary>
	public void StampEffectSequenceForNonBoardTargets(Dictionary<string, object> values, Action<object> callback, StampTargetEnum target, int amount)
	{
		StartCoroutine(NonBoardStampCo(values, callback, target, amount));
	}

	IEnumerator NonBoardStampCo(Dictionary<string, object> values, Action<object> callback, StampTargetEnum target, int amount)
	{
		int index = (int)target;
		GameObject stamp = null;
		if (NonBoardStampAnchors != null && index < NonBoardStampAnchors.Length && NonBoardStampAnchors[index] != null)
		{
			stamp = CreateStamp(NonBoardStampAnchors[index]);
			stamp.name = "Stamp_" + target + (amount > 0 ? "_" + amount : string.Empty);
		}
		if (StampSound != null)
		{
			Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(StampSound);
		}
		if (StampHoldTime > 0f)
		{
			yield return new WaitForSeconds(StampHoldTime);
		}
		if (stamp != null)
		{
			Destroy(stamp);
		}
		if (callback != null)
		{
			callback(values);
		}
	}

	GameObject CreateStamp(Transform parent)
	{
		GameObject stamp = StampPrefab != null ? parent.InstantiateAsChild(StampPrefab) : new GameObject("Stamp");
		if (StampPrefab == null)
		{
			stamp.transform.SetParent(parent, false);
		}
		return stamp;
	}
}
