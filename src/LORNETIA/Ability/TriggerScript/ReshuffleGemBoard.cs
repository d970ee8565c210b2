/*
 * Reshuffles the whole board through PZGameBoard.RandomizeBlocks. CalcPriority returns
 * BASE_PRIORITY only when a shuffle looks worth it. Otherwise it returns 0.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class ReshuffleGemBoard : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			PlayerState player = state.OwnerPlayer;
			PlayerState target = WPGame.Instance.GetCurrentTarget(state);

			PZGameBoard board = PZGameBoard.Instance;
			List<List<GemMatch>> matchList = board.GetPossibleMatchList();
			GemMatch match = matchList != null &&
			                 matchList.Count > 0 &&
			                 matchList[0] != null &&
			                 matchList[0].Count > 0
				? matchList[0][0]
				: null;

			// All four checks must hold. There must be a best possible match that neither kills
			// the target nor fills its pin meter, and no gem may carry a modifier for this player.
			// An empty match list returns 0.
			if (match != null &&
			    match.CalculateDamage(player) < target.HP &&
			    match.CalcPinMeterNotchMovementCount(target.Type.IntValue) < PinMeter.Instance.GetNotchesLeftToPin(target.Type.IntValue) &&
			    board.GetModifiedGemCount(GemModifier.None, player.Type.IntValue) <= 0)
				return BASE_PRIORITY;

			return 0;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			PZGameBoard.Instance.RandomizeBlocks();
		}
	}
}
