/*
 * Inspector data for a character: animation sets, audio clips, a hit effect type and an opponent
 * attack behavior, with no logic.
 */
using UnityEngine;
using MisaFen;

public class MMAllInOnePackage : AnimationPackage
{
	//! Character

	public SingleAnimationSet Attack, HR, Defeat, AB1, Idle, Victory, RosterIdle, Evo, Fidget;
	public AudioClip[] AudioClips;

	//! Hit Effect(Prefab)
	[Header("Hit Effects")]
	public AttackEffectType HitEffectType;
	
	[Header("Opponent Attack Behavior")]
	public OpponentAttackBehavior OpponentAtkBehavior;
}
