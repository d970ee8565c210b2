/*
 * Raises the ability level for one gem colour on the triggering ability owner's side by "val2",
 * then may move the puzzle into the match-destroying state.
 */
using System.Collections.Generic;
using UnityEngine;
using Frozen;
using Frozen.Game;
using MisaFen;

namespace LORNETIA.Ability
{
	namespace TriggerScript
	{
		public class IncreaseOwnAbilityLevel : AbilityTriggerScript
		{
            public IncreaseOwnAbilityLevel()
                : base() { }

            public override void Trigger(Dictionary<string, object> values)
			{
                AbilityState abilityState = values["AbilityState"] as AbilityState;

				GemType gemType = (GemType) values["TriggerMinVal1"];
				int amt = (int) values["val2"];
                // Index 0 unless the owner is the opponent, which gives 1, the reverse of
                // DecreaseTheirAbilityLevel. A null abilityState throws on reading Owner.
                int playerIndex = 0;

                if (abilityState.Owner == PlayerType.Opponent)
                    playerIndex = 1;

                MisaFen.Singleton<WPGame>.Instance.IncreaseAbilityLevel(playerIndex, gemType, amt);

                ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

                if (ShouldChangeGameState(triggerType))
                {
                    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
                }

            }

            public override int CalcPriority(Dictionary<string, object>values)
            {
                return BASE_PRIORITY;
            }
		}
	}
}
