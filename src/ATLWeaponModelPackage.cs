/*
 * Inspector data for a weapon model's attack: a muzzle point and effect, a P1_VFX_Enum choice and
 * a projectile.
 */
using UnityEngine;
using MisaFen;

public class ATLWeaponModelPackage : AnimationPackage
{
	[Header("Attack Effects")]
	public GameObject MuzzleAttachPoint;
	public GameObject MuzzleEffectPrefab;
	public P1_VFX_Enum P1_VFX_Type;
	//! Projectile
	[Header("Projectile")]
	public GameObject projectile;

	public void Awake()
	{
		// Replaces the assigned muzzle prefab with FixPrefab's result; if that result is not a
		// GameObject, the as-cast leaves the field null.
		MuzzleEffectPrefab = LORNETIAPrefabManager.Instance.FixPrefab(MuzzleEffectPrefab, false) as GameObject;
	}
}
