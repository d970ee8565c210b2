/*
 * Ability script that, on a percent roll, deals health damage to the current target, optionally
 * scaled by the owner's boosts, and can then push the puzzle into destroying existing matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class Bleed : AbilityTriggerScript
	{
		public Bleed()
		{

		}

		/// <summary>
		/// Scores a fixed high value while the current target still has HP, and 0 once its HP is at
		/// or below zero.
		/// </summary>
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);

			if (currentTarget.HP <= 0)
			{
				return 0;
			}

			return 40000000;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;

			int scriptTriggerProb = (int)values["val1"];
			int scriptTriggerVal = (int)values["val2"];
			int healthEffectType = (int)values["val3"];

			ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

			// With val1 of 30 the damage lands only when the roll is below 30; "Secondly" is read
			// only inside this branch.
			if (LORNETIARandom.GetRandomIndex(100) < scriptTriggerProb)
			{
				bool secondly = (bool)values["Secondly"];
				if (IsBoostableAbility(triggerType))
				{
					scriptTriggerVal = MisaFen.Singleton<BoostController>.Instance.ApplyBleed(abilityState.OwnerPlayer, scriptTriggerVal, secondly);
				}

				PlayerState currentTarget = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(abilityState);
				// The amount is negated so that a positive val2 becomes damage.
				currentTarget.AddHealthEffect(-scriptTriggerVal, healthEffectType, false);
			}

			// This runs whether or not the roll succeeded.
			if (ShouldChangeGameState(triggerType))
			{
				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
			}
		}

		public override bool CanSwitchTargets(Dictionary<string, object> values)
		{
			return false;
		}
	}
}
