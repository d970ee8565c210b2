using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using MisaFen;

namespace LORNETIA.Ability.TriggerScript
{
    public class ChangeModStrength : AbilityTriggerScript
    {
        //Param1 : Gem Modifier, Param2: amount to change (its sign selects the player)
		public override int CalcPriority(Dictionary<string, object> values)
		{
			AbilityState abilityState = values["AbilityState"] as AbilityState;
			PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(abilityState);
			GemModifier modifier = (GemModifier)values["TriggerMinVal1"];
			int val = (int)values["val2"];

			int pType = val > 0 ? WPGame.Instance.CurrentTeam.IntValue :
				val < 0 ? targetPlayer.Type.IntValue:
				-1; // Target both players

			int count = PZGameBoard.Instance.GetModifiedGemCount(modifier, pType);
			if (count <= 0)
				return 0;

			return BASE_PRIORITY + count * val;
		}
        
        public override void Trigger(Dictionary<string, object> values)
        {
            AbilityState abilityState = values["AbilityState"] as AbilityState;
            GemModifier modifier = (GemModifier)values["TriggerMinVal1"];
            int val = (int)values["val2"];
            ScriptTriggerType triggerType = (ScriptTriggerType)values["TriggerType"];

            PlayerState targetPlayer = WPGame.Instance.GetCurrentTarget(abilityState);

            int pType = val > 0 ? abilityState.Owner.IntValue :
                val < 0 ? targetPlayer.Type.IntValue :
                -1; // Target both players

            PZGameBoard.Instance.AddToGemCounter(pType, modifier, val, true);

            if (ShouldChangeGameState(triggerType))
            {
                PZGame.Instance.SetPuzzleState(PZGame.PuzzleState.DestroyExistingMatches, true);
            }
        }
    }
}
