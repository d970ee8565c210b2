using UnityEngine;

public class BattleHudAbilityEffectsController : MisaFen.Singleton<BattleHudAbilityEffectsController>
{
}
