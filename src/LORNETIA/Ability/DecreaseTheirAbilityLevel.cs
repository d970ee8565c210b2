/*
 * Lowers the ability level for one gem colour on the side opposite the triggering ability's owner
 * by "val2". After the change, it may move the puzzle into the match-destroying state.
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
		public class DecreaseTheirAbilityLevel : AbilityTriggerScript
		{
            public DecreaseTheirAbilityLevel()
                : base() { }

            public override void Trigger(Dictionary<string, object> values)
			{
                // A missing or non-AbilityState entry gives null here, and reading Owner below
                // then throws.
                AbilityState abilityState = values["AbilityState"] as AbilityState;

				GemType gemType = (GemType)values["TriggerMinVal1"];
				int amt = (int) values["val2"];
                // Index 1 by default and 0 when the owner is the opponent, so the side opposite
                // the owner is lowered. Example: an opponent's ability with val2 3 passes index 0
                // and -3.
                int playerIndex = 1;

                if (abilityState.Owner == MisaFen.PlayerType.Opponent)
                    playerIndex = 0;

                MisaFen.Singleton<WPGame>.Instance.IncreaseAbilityLevel(playerIndex, gemType, -amt);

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


            public override bool CanSwitchTargets(Dictionary<string, object> values)
            {
                return false;
            }
		}
	}
}
