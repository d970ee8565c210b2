/*
 * Inspector data for an animation package: character animation sets and audio, weapon grip and
 * hand offset, hit effect, opponent attack behavior, weapon-side clips and ability camera
 * settings. It has no logic of its own, only fields.
 */
using UnityEngine;
using MisaFen;

public class ATLWeaponPackage : AnimationPackage
{
	//! Character

	public SingleAnimationSet Attack, HR, Defeat, AB1, Idle, Victory, RosterIdle, Evo, Fidget;
	public AudioClip[] AudioClips;

	[Header("Weapon Setting")]
	public bool isOneHand = false;
	public bool AttachLeftHand = false;
	public Vector3 HandWeaponOffset = Vector3.zero;
	
	//! Hit Effect(Prefab)
	[Header("Hit Effects")]
	public float HitInterval;
	public AttackEffectType HitEffectType;
	public GameObject HitEffectPrefab;

	[Header("Opponent Attack Behavior")]
	public OpponentAttackBehavior OpponentAtkBehavior;
	public bool P2AtkAimCam;

	[Header("Weapon Anims")]
	public AnimationClip Idle_Weapon;
	public AnimationClip Attack_Weapon;
	public AnimationClip AB1_Weapon;

	[Header("Camera Setting")]
	public float P2AbilityCamYoffset = 0f;	
	public AbilityCameraPresets camPreset;
	public bool LowerCam = false;
}
