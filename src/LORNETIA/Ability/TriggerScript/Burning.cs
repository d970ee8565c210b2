/*
 * Rolls a percent chance and, on success, applies val2 damage of type val3 as a health effect to a
 * target set. The set is either every active player returned for !state.Owner when the item is
 * team-targeted, or else the current target plus up to val4 neighbours from its team array, with
 * the side tried first chosen at random. Afterwards the puzzle may move on to destroying existing
 * matches, depending on the trigger type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


namespace LORNETIA.Ability.TriggerScript
{
	public class Burning : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			return (AbilityTriggerScript.BASE_PRIORITY);
		}
		
		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;			
			int chance = (int) values["val1"];
			int damage = (int) values["val2"];
			int damageType = (int) values["val3"];
			// The clamp keeps this between one and two, so a val4 of 0 still allows one neighbour
			// and 5 allows two.
			int targetsHit = Mathf.Clamp((int) values["val4"], 1, 2);
			ScriptTriggerType triggerType = (ScriptTriggerType) values["TriggerType"];

			// Example: chance = 30 fires whenever the roll is below 30.
			if (LORNETIARandom.GetRandomIndex(100) < chance)
			{
                List<PlayerState> targets = new List<PlayerState>();

				if (state.Item.Form.IsTeamTargeted)
				{
					targets.AddRange (MisaFen.Singleton<WPGame>.Instance.GetActivePlayers((int)!state.Owner));
				}
				else
				{
                    PlayerState target = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(state);
					int targetIndex;

					targets.Add (target);

					PlayerState[] targetTeam = MisaFen.Singleton<WPGame>.Instance.Teams[(int)target.Type].players;
					
					if ((targetIndex = UnityExtensions.IndexOf<PlayerState> (targetTeam, target)) >= 0)
					{		
						bool dirMin = LORNETIARandom.GetValue() < 0.5f;
						// maxTargets counts the primary target, so targetsHit = 2 allows up to
						// three players in total.
						int maxTargets = targetsHit + 1;

						// Add adjacent targets if total targets hit is less than the max targets hit for the ability.
						for (int targetIndexOffset = 0; targetIndexOffset < 2 && targets.Count < maxTargets; ++targetIndexOffset)
						{
                            // Offset 0 steps +1 when dirMin is false and -1 when it is true, and
                            // offset 1 steps the other way, so both sides are tried in random
                            // order. Example: targetIndex 2 with dirMin true tries 1, then 3. If
                            // the first side is out of range or eliminated, the other side still
                            // gets its chance.
                            int adjTargetIndex = targetIndex + ((targetIndexOffset == 0) != dirMin ? 1 : -1);
								
							if (adjTargetIndex >= 0 && adjTargetIndex < targetTeam.Length)
							{
								PlayerState adjTarget = targetTeam[adjTargetIndex];	

								// Add target for burning if target is not null and not eliminated.
								if (adjTarget != null && !adjTarget.Eliminated)
								{
									targets.Add (adjTarget);
								}
							}
						}
					}
				}
	
				foreach (PlayerState target in targets)
				{
					// Damage is passed as a negative health change.
					target.AddHealthEffect (-damage, damageType, true);
				}
			}
			
			// This runs whether or not the chance roll succeeded.
			if (AbilityTriggerScript.ShouldChangeGameState(triggerType))
			{
			    PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
			}
		}
		
		public override bool CanSwitchTargets(Dictionary<string, object> values)
		{
			return (false);
		}
	}
}
