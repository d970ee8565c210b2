/*
 * Shuffles a rectangle of the board whose width and height come from TriggerMinVal1 and
 * TriggerMaxVal1, placed at a random position. The board shuffle runs inside a coroutine, and
 * blocks are dropped once it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace LORNETIA.Ability.TriggerScript
{
	public class ShuffleGemBoardGrid : AbilityTriggerScript
	{
		public override void Trigger(Dictionary<string, object> values)
		{
			MisaFen.Singleton<WPGame>.Instance.StartCoroutine(ShuffleRandomAreaCoroutine(values));
		}
		
		private static IEnumerator ShuffleRandomAreaCoroutine(Dictionary<string, object> values)
		{
		    var abilityState = values["AbilityState"] as AbilityState;
		    int areaWidth = (int)values["TriggerMinVal1"];
			int areaHeight = (int)values["TriggerMaxVal1"];
			
			// Randomly pick the top left corner of area within bounds.
			int areaStartCol = UnityEngine.Random.Range(0, PZGameBoard.Instance.gridWidth - areaWidth + 1);
			int areaStartRow = UnityEngine.Random.Range(0, PZGameBoard.Instance.gridHeight - areaHeight + 1);
			
			// Yielding on the shuffle delays the block drop until the shuffle completes.
			yield return MisaFen.Singleton<BattleHudAbilityEffectsController>.Instance.StartCoroutine(
				PZGameBoard.Instance.ShuffleCoroutine(null, areaStartCol, areaStartRow, areaWidth, areaHeight, false, false, abilityState));
			
			PZGame.Instance.WaitAndDropBlocks();
		}
		
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
	}
}
