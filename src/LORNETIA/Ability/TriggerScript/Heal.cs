/*
 * Heals up to val3 of the owner's active players by val2 and, when val4 is positive, sometimes
 * also adds a lasting health effect. CalcPriority scores the same four values for the AI without
 * looking at the board. Trigger chooses targets, boosts the amount, adds the optional effect, and
 * then applies negative damage as healing.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

namespace LORNETIA.Ability.TriggerScript
{
	public class Heal : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			int val1 = (int)values["val1"];
			int val2 = (int)values["val2"];
			// A zero or negative val3 is raised to 1, so at least one target is always counted.
			int val3 = Mathf.Max(1, (int)values["val3"]);
			int val4 = (int)values["val4"] + 1;

			// val4 was raised by one, so a zero duration still adds weight. For example, val1=2,
			// val2=10, val3=1, val4=0 gives 10*1*1*2 = 20 over BASE_PRIORITY.
			return BASE_PRIORITY + (int)((float)(val2 * val3 * val4) * (float)val1);
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			int val1 = (int)values["val1"];
			int val2 = (int)values["val2"];
			int val3 = Mathf.Max(1, (int)values["val3"]);
			int val4 = (int)values["val4"];

			ScriptTriggerType type = (ScriptTriggerType)values["TriggerType"];
			// Works on a new list, so the sort and RemoveRange below leave GetActivePlayers'
			// result untouched.
			List<PlayerState> targetList = new List<PlayerState>(WPGame.Instance.GetActivePlayers((int)state.Owner));
			if (!state.Item.Form.IsTeamTargeted)
			{
				// Sorts by ascending HP/MaxHP ratio, so the most injured players come first and
				// survive the trim to val3.
				targetList.Sort(delegate(PlayerState a, PlayerState b) {
					return ((float)(int)a.HP / (float)(int)a.MaxHP).CompareTo((float)(int)b.HP / (float)(int)b.MaxHP);
				});
				if (val3 < targetList.Count)
					targetList.RemoveRange(val3, targetList.Count - val3);
			}

			bool isSecond = (bool)values["Secondly"];

			// The boost is applied before both uses, so the health effect and the direct heal
			// share the boosted amount.
			if (IsBoostableAbility(type))
				val2 = Singleton<BoostController>.Instance.ApplyHeal(state.OwnerPlayer, val2, isSecond);

			// val1 works as a percent chance rolled against GetRandomIndex(100), and it is only
			// rolled when val4 gives a duration.
			if (val4 > 0 &&
			    LORNETIARandom.GetRandomIndex(100) < val1)
			{
				foreach (PlayerState player in targetList)
					player.AddHealthEffect(val2, val4, false);
			}

			// Passing -val2 to ApplyDamage makes it heal rather than hurt.
			foreach (PlayerState player in targetList)
				WPGame.Instance.ApplyDamage(state.OwnerPlayer, player, -val2, true, true);

			if (ShouldChangeGameState(type))
				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches);
		}

		public override bool CanSwitchTargets(Dictionary<string, object> values)
		{
			return true;
		}
	}
}
