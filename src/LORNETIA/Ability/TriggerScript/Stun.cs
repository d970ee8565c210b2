/*
 * Makes a player skip val2 turns by adding a SkipNumberOfTurns recurring effect. It targets the
 * owner when TriggerMinVal1 is Owner and the current target otherwise, and hands the effect
 * StunCallback with that target as its parameter. Priority scales with the stun count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace LORNETIA.Ability.TriggerScript
{
	public class Stun : AbilityTriggerScript
	{
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;			
            PlayerState targetPlayer = MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(state);
			GemModifierData.AffectedPlayer targetType = (GemModifierData.AffectedPlayer)values["TriggerMinVal1"];
			int stunCount = (int)values["val2"];

            // Example: stunCount 2 rates twice BASE_PRIORITY, while zero stuns or a target whose
            // type value is 0 rates 0. The rating reads the current target regardless of
            // targetType.
            if (stunCount > 0 && targetPlayer.Type.IntValue != 0)
			{
				return stunCount * AbilityTriggerScript.BASE_PRIORITY;
			}
			
			return 0;
		}

		public override void Trigger(Dictionary<string, object> values)
		{
			AbilityState state = values["AbilityState"] as AbilityState;
			GemModifierData.AffectedPlayer targetType = (GemModifierData.AffectedPlayer)values["TriggerMinVal1"];
			int stunCount = (int) values["val2"];
			ScriptTriggerType triggerType = (ScriptTriggerType) values["TriggerType"];

			if (stunCount > 0)
			{
				PlayerState target = targetType == GemModifierData.AffectedPlayer.Owner
					? state.OwnerPlayer
					: MisaFen.Singleton<WPGame>.Instance.GetCurrentTarget(state);

                target.AddRecurringEffect(state, stunCount, StunCallback,
				target,
				RecurringEffectInfo.Types.SkipNumberOfTurns, true, false, true);
			}
			
			// This runs even when stunCount is zero and no effect was added.
			if (AbilityTriggerScript.ShouldChangeGameState(triggerType))
			{
				PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
			}
		}
		
		/// <summary>
		/// Returns true only while the player is neither pinned nor in submission; the cast relies
		/// on the effect passing back the PlayerState given at registration.
		/// </summary>
		public static bool StunCallback(object param)
		{
			PlayerState playerState = (PlayerState)param;
			return !playerState.pinned && !playerState.inSubmission;
		}
		
		public override bool CanSwitchTargets(Dictionary<string, object> values)
		{
            return false;
		}
	}
}
