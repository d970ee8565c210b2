/*
 * Damages the current target by val1 and heals the owner by the damage dealt. Before healing, that
 * damage goes through BoostController.ApplyMoveDamage. CalcPriority is a flat BASE_PRIORITY + val1
 * + val2, with no boost or board state. Trigger may boost val1 first. CanSwitchTargets returns
 * false.
 */
using System.Collections.Generic;
using MisaFen;

namespace LORNETIA.Ability.TriggerScript
{
	public class StealHealth : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int val1 = (int)values["val1"];
			int val2 = (int)values["val2"];

			// For example, val1=5 and val2=3 give BASE_PRIORITY + 8.
			return BASE_PRIORITY + val1 + val2;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int val1 = (int)values["val1"];
			int val2 = (int)values["val2"];

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
			if (IsBoostableAbility(type))
			{
				bool isSecond = (bool)values["Secondly"];
				val1 = Singleton<BoostController>.Instance.ApplyStealHealth(state.OwnerPlayer, val1, isSecond);
			}

			PlayerState target = WPGame.Instance.GetCurrentTarget(state);
			// The heal is based on the value ApplyDamage returns, not on val1.
			int damage = WPGame.Instance.ApplyDamage(state.OwnerPlayer, target, val1, true, true);
			damage = Singleton<BoostController>.Instance.ApplyMoveDamage(state.Item, state.OwnerPlayer, damage);
			// Negative damage applied to the owner works as a heal.
			WPGame.Instance.ApplyDamage(state.OwnerPlayer, state.OwnerPlayer, -damage, true, true);

			if (ShouldChangeGameState(type))
				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches);
		}

		public override bool CanSwitchTargets(Dictionary<string, object> values)
		{
			return false;
		}
	}
}
