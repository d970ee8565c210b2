/*
 * Drives one fighter's model in battle and roster scenes. It caches bones and per-instance
 * materials, and places and angles the model in a lineup. It attaches weapon prefabs, reads their
 * ability data, and runs coroutines for attacks, the camera hand-off, colour tints and the death
 * sequence. Init and CreateAttackPositionTransform read Player.Type, so SetPlayer must run first.
 * PlayAttackAnimation waits on the isFired flag until SetIsFired or ExitCamCo sets it, or until a
 * timeout passes. Death runs falling, then fallen, then fading, and the body fades and is
 * destroyed only after both the fall delay and DeathState_ReadyToFade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using System.Linq;

public class WrestlerModel : MonoBehaviour
{
	/// <summary>
	/// Seconds DeathState_WaitForFallingCo waits before moving from falling to fallen, which is the
	/// earliest point the fade may begin.
	/// </summary>
	private const float FALLING_ANIMATION_SECONDS = 1.5f;

	/// <summary>
	/// Per-instance copy of the body material made by MaterialInstantiate during Init; tints and
	/// the damage and attack colour coroutines write to this copy rather than the shared asset.
	/// </summary>
	public Material material;
	/// <summary>
	/// Read by AttachWeaponToHand to choose the weapon layer; the other methods check Player.Type
	/// instead.
	/// </summary>
	public PlayerType Type;
	/// <summary>
	/// Added to 1 to build the BattleIntro_Cam layer name, and passed to the fight camera animator
	/// as PlayerIndex.
	/// </summary>
	public int PlayerIndex;
	public bool ShouldYieldForAnimation;
	/// <summary>
	/// Set only when WeaponAnimInit turns on a hand offset; until then SetCharacterOffset does
	/// nothing.
	/// </summary>
	private bool offsetNeeded = false;

	/// <summary>
	/// Stun effect spawned by OnStatusEffectChanged; the null check there keeps repeated status
	/// changes from stacking effects.
	/// </summary>
	private GameObject currentStatusVFX;

	//KILL RECEIVER
	public DeathState deathState = DeathState.none;
	/// <summary>
	/// Records that DeathState_ReadyToFade was called, so the fade starts on whichever arrives
	/// last: the ready call or the end of the fall delay.
	/// </summary>
	private bool deathStateReadyToFade = false;

	//ABILITY
	public ATLWeaponPackage WeaponPackage;
	public ATLWeaponModelPackage WeaponModelPackage;
	/// <summary>
	/// Index into MMFightCamera.AbilityCamNodes chosen by WeaponAnimInit; stays 0 when no node name
	/// matches the weapon's camPreset.
	/// </summary>
	private int camPresetIndex = 0;
	/// <summary>
	/// Copied from the weapon package and passed to IntoAbilityCamera for user abilities.
	/// </summary>
	private bool lowerCam = false;

	//BATTLE
    public Transform AtkPositionNode;
	/// <summary>
	/// Chooses the movement in EnemyJumpToPlayer: InPlace does not move, StepForward targets
	/// AtkPositionNode when it exists, and anything else targets the camera's EnemyJumpTarget.
	/// </summary>
	public OpponentAttackBehavior OpponentAtkBehavior;
	public AttackEffectType HitEffectType;
	public GameObject HitEffectPrefab;
	/// <summary>
	/// Found by AttachWeaponToHand, including inactive children; GetTrailEffect returns it or null.
	/// </summary>
	private MeleeWeaponTrail meleeTrailScript;

	/// <summary>
	/// Filled by GetIndexStatus from the animator's Player_Index float.
	/// </summary>
	public float index;
	public int id;

	public float characterType;

	/// <summary>
	/// Loop condition for PlayAttackAnimation; SetIsFired is the only writer.
	/// </summary>
	private bool isFired;

	/// <summary>
	/// Cached in Awake; null when the GameObject has no Animator, and several methods use it
	/// without a check.
	/// </summary>
	public Animator animator
	{
		get;
		private set;
	}

	public GameObject head
	{
		get;
		private set;
	}

	public GameObject spine2
	{
		get;
		private set;
	}

	public GameObject rightHand
	{
		get;
		private set;
	}

	/// <summary>
	/// Left prop bone; WeaponAnimInit parents weapons here when the package has AttachLeftHand set.
	/// </summary>
	public GameObject lefttHand
	{
		get;
		private set;
	}

	/// <summary>
	/// Filled lazily on the first HideCharacterObjects call, so renderers added after that call are
	/// not toggled.
	/// </summary>
	public Renderer[] renderers
	{
		get;
		private set;
	}

	public Material material_weapon
	{
		get;
		private set;
	}

	public StrikeExclusionScript exclusion
	{
		get;
		private set;
	}

	public PlayerState Player
	{
		get;
		private set;
	}
	public int CharacterIndex
	{
		get;
		private set;
	}

    /// <summary>
    /// Spacing along x between neighbours in the Facing5 lineup; odd indexes use 0.12 less.
    /// </summary>
    private Vector3 OffsetBetweenCharsFront = new Vector3(0.82f, 0, 0);
	public Vector3 worldUp = new Vector3(0, 1, 0);

	/// <summary>
	/// Caches the Animator, four named bones and the exclusion script; FindInChildren gives null
	/// when a rig lacks a name, and later methods such as GetRandomDamageSpawnPosition use these
	/// bones directly.
	/// </summary>
	public void Awake()
	{
        animator = this.GetComponent(typeof(Animator)) as Animator;
		head = gameObject.FindInChildren("Puppet_Head");
		spine2 = gameObject.FindInChildren("Puppet_Spine2");
		rightHand = gameObject.FindInChildren("Puppet_R_Prop");
		lefttHand = gameObject.FindInChildren("Puppet_L_Prop");

		exclusion = this.GetComponent(typeof(StrikeExclusionScript)) as StrikeExclusionScript;
	}

    /// <summary>
    /// Returns null for user fighters. For StepForward, a new node is put 3 units ahead on the
    /// model's local z, then moved under the current wave's spawn point; the parent setter keeps
    /// its world pose. Its local x rotation is then zeroed, which keeps only its y and z angles
    /// relative to that point. For other behaviours the node is returned unparented at its default
    /// pose.
    /// </summary>
    public Transform CreateAttackPositionTransform(OpponentAttackBehavior atkBehavior)
    {
        if (this.Player.Type == PlayerType.User)
        {
            return null;
        }

        Transform posNode = new GameObject("AtkPositionNode").transform;
        if (atkBehavior == OpponentAttackBehavior.StepForward)
        {
            posNode.SetParent(transform);
            posNode.localPosition = Vector3.zero;
            posNode.localEulerAngles = Vector3.zero;
            posNode.SetLocalPositionZ(3);
            posNode.parent = WrestlerFightController.Instance.BattleBGModel.WavePoints[PlayerInfoScript.Instance.StateData.CurrentWave].WaveSpawnPoint.transform;
            Vector3 tmpRot = posNode.localEulerAngles;
            posNode.localEulerAngles = new Vector3(0, tmpRot.y, tmpRot.z);
        }

        return posNode;
    }

    /// <summary>
    /// Sets CharacterIndex, makes and tints the body material instance, and makes sure a clip event
    /// receiver exists. For the Facing5 placement it also shifts the model and turns it toward the
    /// centre.
    /// </summary>
    public void Init(int _playerIndex, int _teammateCount, LoadTestPlacement _placementType, LoadTestCharType _charType, int slot = -1)
    {
		CharacterIndex = _playerIndex;
		GameObject shadow = null;

		// The shadow blob is added only on devices that are not low-end, and only when the
		// player's type value is 1.
		if (!KFFLODManager.IsLowEndDevice() && this.Player.Type.IntValue == 1)
		{
			shadow = gameObject.InstantiateAsChild(WrestlerFightController.Instance.ShadowBlobPrefab);
		}

		// Must come before TintMaterial, because it creates the material that TintMaterial
		// receives.
		MaterialInstantiate(this.gameObject);
		WrestlerFightController.Instance.TintMaterial(material, WrestlerFightController.Instance.characterTintColor);
		
		CharacterClipEventReceiver cer = this.gameObject.GetComponent<CharacterClipEventReceiver>();
		if (cer == null)
		{
			cer = this.gameObject.AddComponent<CharacterClipEventReceiver>();
		}
		
		if (animator != null)
		{
			// Animator keeps evaluating while off-screen but skips transform writes, which reduces
			// cost for models out of view.
			animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
		}
		
		if (_placementType == LoadTestPlacement.Facing5)
		{
			Vector3 posOffset;
			// With an explicit slot, x is slot minus 2 and z alternates between +0.5 for even and
			// -0.5 for odd. Example: slot 3 gives x 1 and z -0.5.
			if (slot > -1)
			{
				posOffset = Vector3.zero;
				posOffset.x = -2f + slot;
				posOffset.z = 0.5f * (slot % 2 != 0 ? -1 : 1);
			}
			else
			{
				// Without a slot, the multiplier centres the team on index (count/2 - 0.5).
				// Example with 3 teammates: the centre is 1, so index 0 gets -0.82, index 1 gets 0
				// (odd spacing 0.70), and index 2 gets +0.82.
				if (_playerIndex % 2 == 0)
                posOffset = OffsetBetweenCharsFront * ((float)_playerIndex - ((float)_teammateCount / 2f - 0.5f));
				else
                posOffset = (OffsetBetweenCharsFront - new Vector3(0.12f, 0, 0)) * ((float)_playerIndex - ((float)_teammateCount / 2f - 0.5f));
				
				if (_teammateCount > 1)
				{
					// Random depth stagger of 0.4 to 0.7, forward for even indexes and back for
					// odd ones, so neighbours don't line up.
					posOffset.z += UnityEngine.Random.Range(0.4f, 0.7f) * (_playerIndex % 2 != 0 ? -1 : 1);
				}
			}
			
			// The offset is subtracted, so index 0 in the 3-teammate example moves +0.82 on x.
			transform.localPosition -= posOffset;
			// Only teams above 2 are angled. Models right of 0.5 get negative yaw and models left
			// of -0.5 get positive yaw. Even indexes in teams of 4 or more use 15 degrees; every
			// other case uses 10.
			if (_teammateCount > 2)
			{
				Vector3 rotOffset = Vector3.zero;
				if (_playerIndex % 2 == 0)
				{
					if (_teammateCount > 3)
						rotOffset = new Vector3(0, 15, 0);
					else
						rotOffset = new Vector3(0, 10, 0);
				}
				else
				{
					rotOffset = new Vector3(0, 10, 0);
				}
				
				Vector3 curPos = transform.localPosition;
				if (curPos.x > 0.5f)
				{
					// Assigns absolute local angles, replacing any earlier local rotation.
					transform.localEulerAngles = -rotOffset;
				}
				else if (transform.localPosition.x < -0.5f)
				{
					transform.localEulerAngles = rotOffset;
				}
				else
				{
					// A model within 0.5 of the centre returns here, which also skips the LOD
					// camera setup below.
					return;
				}
			}
			
			// LOD switching on new models is measured against the fight camera.
			if (_charType == LoadTestCharType.NewModel)
			{
				LODSwitcher[] model = this.GetComponentsInChildren<LODSwitcher>();
				foreach (LODSwitcher item in model)
				{
					item.SetCustomCamera(MMFightCamera.Instance.FightCamCamera);
				}
			}
		}
    }

    /// <summary>
    /// Moves the status-effect subscription from the old player to the new one. Passing the same
    /// player again does nothing, so the handler is never added twice for that player.
    /// </summary>
    public void SetPlayer(PlayerState player)
	{
		if (this.Player != player) {
			if (this.Player != null) {
				this.Player.OnStatusEffectAddOrRemove -= OnStatusEffectChanged;
			}
			player.OnStatusEffectAddOrRemove += OnStatusEffectChanged;
			this.Player = player;
		}
	}

    public void FixedUpdate()
    {

    }

    /// <summary>
    /// Copies the first renderer's shared material once and gives that single copy to every
    /// renderer whose material name lacks "Shadow", so later tints change all parts together. obj
    /// needs at least one renderer.
    /// </summary>
    private void MaterialInstantiate(GameObject obj, bool isWeapon = false)
    {
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
		Material tmpMat = renderers[0].sharedMaterial;
		if (!isWeapon)
		{
			material = Instantiate(tmpMat);
		}
		else
		{
			material_weapon = Instantiate(tmpMat);
		}
					
		foreach (Renderer renderer in renderers)
		{
			if (!renderer.sharedMaterial.name.Contains("Shadow"))
			{
				if (!isWeapon)
				{
					renderer.sharedMaterial = material;
				}
				else
				{
					renderer.sharedMaterial = material_weapon;
				}
			}
		}          
    }

    /// <summary>
    /// Updates index and id only while the animator is enabled; otherwise the earlier values stay.
    /// </summary>
    public void GetIndexStatus()
    {
        if(animator.enabled == true){
            this.index = animator.GetFloat("Player_Index");
            this.id = animator.GetInteger("Player_ID");
        }
    }

    public void TimedAnimTrigger(float t, string triggerName)
    {
        StartCoroutine(TimedAnimTriggerCo(t, triggerName));
    }

    /// <summary>
    /// After the delay, the trigger fires only if the base layer is in M_Idle; a request made
    /// mid-animation is dropped.
    /// </summary>
    private IEnumerator TimedAnimTriggerCo(float t, string triggerName)
    {
        yield return new WaitForSeconds(t);
        if (this.GetComponent<Animator>() != null)
        {
            Animator a = this.GetComponent<Animator>();
            if (a.GetCurrentAnimatorStateInfo(0).IsName("M_Idle"))
            {
                a.SetTrigger(triggerName);
            }
        }
    }

    /// <summary>
    /// Assigns the controller only when none is set, so an existing controller is kept.
    /// </summary>
    public void SetClonedAnimator(RuntimeAnimatorController _ctlr)
    {
        if (animator.runtimeAnimatorController == null)
        {
            animator.runtimeAnimatorController = _ctlr;
        }
    }

    public void SetAnimatorIndexes(PlayerState _player)
    {
        if (animator != null)
        {
            // Human maps to 0 and any other type to 1, written as a float parameter.
            int charType = _player.Wrestler.Form.SSGroup.CharacterType == CharacterType.Human ? 0 : 1;

            animator.SetFloat("Character_Type", charType);
        }
    }

    public void EnableMirrorAnim(bool _enable)
    {
        AnimMirrorScript mScript = GetComponentInChildren<AnimMirrorScript>();
        if (mScript != null)
        {
            mScript.enabled = _enable;
        }
    }

    public void ImpactDesat(bool _isElimination)
    {
    }

    /// <summary>
    /// Tweens a value from 1 to 0 over one second and calls SetMeshAlpha on this GameObject on each
    /// update.
    /// </summary>
    public void FadeOutMesh(GameObject _targetObj, bool _isCharacter = false)
    {

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1,
            "to", 0,
            "time", 1.0f,
            "onupdate", "SetMeshAlpha"
        ));
    }

	//GET HIT
	public void DeathState_WaitForFalling()
	{
        // Start of the death sequence; the coroutine later moves the state to fallen.
        deathState = DeathState.falling;
		StartCoroutine(DeathState_WaitForFallingCo());
	}

	private IEnumerator DeathState_WaitForFallingCo()
	{
		yield return new WaitForSeconds(FALLING_ANIMATION_SECONDS);

		// Moves each blood effect listed in VFXManager.parentedBloods under the VFXManager, so any
		// that were parented to this model survive the Destroy at the end of the fade.
		if (VFXManager.Instance.parentedBloods.Count != 0)
		{
			foreach(GameObject blood in VFXManager.Instance.parentedBloods)
			{
				blood.transform.parent = VFXManager.Instance.transform;
			}
		}
		deathState = DeathState.fallen;
		if (deathStateReadyToFade)
		{
			FadeOutBody();
		}
	}

	/// <summary>
	/// Safe to call before or after the fall ends: if the model has already fallen the fade starts
	/// now, otherwise the flag lets the fall coroutine start it.
	/// </summary>
	public void DeathState_ReadyToFade()
	{
        deathStateReadyToFade = true;
        if (deathState == DeathState.fallen)
		{
			FadeOutBody();
		}
	}

	private void FadeOutBody()
	{
		deathState = DeathState.fading;
		StartCoroutine(FadeOutBodyCo());
	}

	/// <summary>
	/// The Lerp with t = (duration - elapsed) / duration equals 1 - elapsed/duration, so alpha runs
	/// from 1 to 0 over 0.5 s. For example, alpha is 0.6 after 0.2 s. Clamping elapsed makes the
	/// last frame write exactly 0 before Destroy.
	/// </summary>
	private IEnumerator FadeOutBodyCo()
	{
		float duration = 0.5f;
		float elapsed = 0;
		float val;

		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			if (elapsed >= duration){
                elapsed = duration;
			}

			val = Mathf.Lerp(0, 1, (duration - elapsed) / duration);
			SetMeshAlpha(val);
			yield return null;
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Changes only mesh and skinned mesh renderers: it forces _Blend to 0, sets _Alpha, and sets
	/// the alpha channel of _TintColor. Reading .material gives each renderer its own instance, so
	/// renderers no longer share the copy made by MaterialInstantiate.
	/// </summary>
	public void SetMeshAlpha(float _val)
	{
		Renderer[] rendList = this.gameObject.GetComponentsInChildren<Renderer>();

		foreach (Renderer cRend in rendList)
		{
			if (cRend is SkinnedMeshRenderer || cRend is MeshRenderer)
			{
				if (cRend != null && cRend.material.HasProperty("_Blend"))
				{
					cRend.material.SetFloat("_Blend", 0f);
				}
				
				if (cRend != null && cRend.material.HasProperty("_Alpha"))
				{
					cRend.material.SetFloat("_Alpha", _val);
				}
	
				if (cRend != null && cRend.material.HasProperty("_TintColor"))
				{
					Color tmpColor = cRend.material.GetColor("_TintColor");
					Color tmpColor1 = new Color(tmpColor.r, tmpColor.g, tmpColor.b, _val);
					cRend.material.SetColor("_TintColor", tmpColor1);
				}
			}
		}
	}

	#region LOAD_TEST
	/// <summary>
	/// Culls the animator completely. For the player it hides the skinned meshes and the Puppet
	/// child and destroys the shadow clone. Otherwise it scales the shadow by 3 for Spine models
	/// and by 0.1 for OldModel.
	/// </summary>
	public void InitForLoadTest(bool _isPlayer, LoadTestCharType _loadType)
	{
		Animator anim = GetComponent<Animator>();
		anim.cullingMode = AnimatorCullingMode.CullCompletely;

		if (_isPlayer)
		{
			SkinnedMeshRenderer[] skins = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer skin in skins)
			{
				skin.gameObject.SetActive(false);
			}
			
			GameObject gg = gameObject.FindInChildren("Puppet");
			if (gg != null)
			{
				gg.SetActive(false);
			}
			
			GameObject childShadow = gameObject.FindInChildren("Battle_ShadowBlob(Clone)");
			if (childShadow != null)
			{
				Destroy(childShadow);
			}
		}
		else
		{
			if (_loadType == LoadTestCharType.Spine)
			{
				GameObject childShadow = gameObject.FindInChildren("Battle_ShadowBlob(Clone)");
				if (childShadow != null)
				{
					childShadow.transform.localScale *= 3;
				}
			}

			if (_loadType == LoadTestCharType.OldModel)
			{
				GameObject childShadow = gameObject.FindInChildren("Battle_ShadowBlob(Clone)");
				if (childShadow != null)
				{
					childShadow.transform.localScale *= 0.1f;
				}
			}
		}
	}

	#endregion

	//TARGETING
	public void SetTargetReticle()
	{
		// The reticle goes at the model's pivot in world space.
		Vector3 tgtpos = this.transform.position;
		WrestlerFightController.Instance.ShowTargetReticle(tgtpos);
	}
	
	//ABILITY
	public IEnumerator PlayAttackAnimation(bool isAbilityByPlayer = false)
	{
		Animator weapon_anim = null;
		if (WeaponModelPackage)
		{
			weapon_anim = WeaponModelPackage.GetComponent<Animator>();
		}
		
		// Ability path. In battle, a user fighter is moved to the gun pose and then uses either
		// the weapon's own camera animation (AB1.Cam set) or a preset ability camera, which this
		// coroutine waits for. An opponent switches to the opponent ability camera.
		if (isAbilityByPlayer)
		{
			if (SceneFlowManager.Instance.InBattleScene() && this.Player.Type == PlayerType.User)
			{
				// mimic gun position for weapons that are strictly 3rd person animations (Frankenshocker)
				SetCharacterTransform();
			}
			// Shows the renderer objects again, since ExitCamCo hides them after a user ability.
			HideCharacterObjects(false);

			if (SceneFlowManager.Instance.InBattleScene())
			{
				if (this.Player.Type == PlayerType.User)
				{
					if (WeaponPackage.AB1.Cam)
					{
						MMFightCamera.Instance.FightCam.transform.localPosition = Vector3.zero;
						MMFightCamera.Instance.FightCam.enabled = true;

						MMFightCamera.Instance.FightCam.SetFloat("PlayerIndex", PlayerIndex);
						MMFightCamera.Instance.FightCam.SetTrigger("Ability_Trigger");
						MMFightCamera.Instance.IsMovingForAbility = true;
					}
					else
					{
						yield return StartCoroutine(MMFightCamera.Instance.IntoAbilityCamera(MMFightCamera.Instance.AbilityCamNodes[camPresetIndex].transform,lowerCam));
					}
				}
				else
				{
					MMFightCamera.Instance.IntoOppAbilityCamera(Player);

				}

				WrestlerFightController.Instance.PlayAnim(animator, "Ability_Trigger");
				if (weapon_anim != null)
				{
					weapon_anim.SetTrigger("Ability_Trigger");
				}
			}
		}
		else
		{
			WrestlerFightController.Instance.PlayAnim(animator, "Attack");
			if (weapon_anim != null)
			{
				weapon_anim.SetTrigger("Attack");
			}
		}
	
		// Resetting isFired first keeps a leftover true from an earlier attack from ending the
		// wait early. The wait ends when SetIsFired(true) is called or after forceTimer seconds,
		// whichever comes first.
		float elapsed = 0f;
		SetIsFired(false);
		while (!isFired)
		{
			yield return null;
			elapsed += Time.deltaTime;
			if (elapsed >= forceTimer)
			{
				SetIsFired(true);
			}
		}
	}

	/// <summary>
	/// Upper bound in seconds on how long PlayAttackAnimation waits for the fired signal.
	/// </summary>
	private float forceTimer = 3.5f;

	/// <summary>
	/// For users, it removes the fighter's ability camera layer from the fight camera and starts
	/// the camera's return. It then releases PlayAttackAnimation's wait and hides the character
	/// objects one second later.
	/// </summary>
	public IEnumerator ExitCamCo()
	{
		BattleMessagesController.Instance.HideAbilityBanner();
		
		if (this.Player.Type == PlayerType.User)
		{
			Camera camAbility = MMFightCamera.Instance.FightCamCamera;
			
			if (camAbility != null)
			{
				int tmpLayer = PlayerIndex + 1;
				int camAbilityLayer = 1 << LayerMask.NameToLayer("BattleIntro_Cam" + tmpLayer);
				// Precondition: the layer bit must already be set, because subtracting a bit that
				// is clear would change other bits of the mask.
				camAbility.cullingMask -= camAbilityLayer;
			}
			
			StartCoroutine(MMFightCamera.Instance.OutAbilityCamera(Player));
			SetIsFired(true);
			yield return new WaitForSeconds(1.0f);
			
			HideCharacterObjects(true);
		}
		else
		{
			StartCoroutine(MMFightCamera.Instance.OutFromOppAbilityCamera(Player));
		}
	}

	public void SetIsFired(bool _fire)
	{
		this.isFired = _fire;
	}

	/// <summary>
	/// Returns 1 when the package or its ability clip is missing; otherwise the count of GunFire
	/// events, which can be 0.
	/// </summary>
	public int GetAbilityTotalHitCount()
	{
		if (WeaponPackage == null)
			return 1;
		
		if (WeaponPackage.AB1 == null || WeaponPackage.AB1.Char == null)
			return 1;
		
		int count = CountNamedClipEvents(WeaponPackage.AB1.Char, "GunFire");

		return count;
	}
	/// <summary>
	/// Same rule as the ability count, but for the attack clip and GunFireAttack events.
	/// </summary>
	public int GetAttackTotalHitCount()
	{
		if (WeaponPackage == null)
			return 1;
		
		if (WeaponPackage.Attack == null || WeaponPackage.Attack.Char == null)
			return 1;
		
		int count = CountNamedClipEvents(WeaponPackage.Attack.Char, "GunFireAttack");
		
		return count;
	}

	/// <summary>
	/// Counts events whose function name matches exactly.
	/// </summary>
	private int CountNamedClipEvents(AnimationClip clip, string ceName)
	{
		int total = 0;
		
		foreach (AnimationEvent ev in clip.events)
		{
			if (ev.functionName == ceName)
				total++;
		}
		
		return total;
	}

	/// <summary>
	/// Never below 0.1 seconds; a missing package also gives 0.1.
	/// </summary>
	public float GetAbilityHitInterval()
	{
		if (WeaponPackage == null)
			return 0.1f;
		
		float interval = Mathf.Max(0.1f, WeaponPackage.HitInterval);
		
		return interval;
	}

	public GameObject GetMuzzleAttach()
	{
		if (WeaponModelPackage == null)
			return null;
		
		return WeaponModelPackage.MuzzleAttachPoint;
	}

	/// <summary>
	/// Hides the projectile renderer for duration seconds, then shows it again. With no package it
	/// only yields one frame; with no projectile it ends at once.
	/// </summary>
	public IEnumerator ProjectileModelOff(float duration)
	{
		if (WeaponModelPackage == null)
		{
			yield return null;
		}
		else if (WeaponModelPackage.projectile != null)
		{
			Renderer projectile_rend = WeaponModelPackage.projectile.GetComponent<Renderer>();

			projectile_rend.enabled = false;
			yield return new WaitForSeconds(duration);
			projectile_rend.enabled = true;
		}
	}

	/// <summary>
	/// Runs FixPrefab on the muzzle prefab before returning it; returns null when there is no
	/// package or prefab.
	/// </summary>
	public GameObject GetMuzzleEffect()
	{
		if (WeaponModelPackage == null)
			return null;
		
		if (WeaponModelPackage.MuzzleEffectPrefab != null)
		{
			if (BattleHUDControllerATL.Instance.useRenderTextureAlways)
			{
			}

			LORNETIAPrefabManager.Instance.FixPrefab(WeaponModelPackage.MuzzleEffectPrefab);
		}
		
		return WeaponModelPackage.MuzzleEffectPrefab;
	}

	public MeleeWeaponTrail GetTrailEffect()
	{
		if (meleeTrailScript)
		{
			return meleeTrailScript;
		}

		return null;
	}

    /// <summary>
    /// Returns the last entry in vfx_P1_list whose type matches the weapon's, or null.
    /// WeaponModelPackage must be set.
    /// </summary>
    public P1_VFX_UI GetP1PortraitMuzzleEffect()
    {
        P1_VFX_Enum vfx_there = WeaponModelPackage.P1_VFX_Type;

        P1_VFX_UI vfx_p1 = null;

        foreach (var vfx in VFXManager.Instance.vfx_P1_list)
        {
            if (vfx.p1_vfx_enum == vfx_there) 
            {
                vfx_p1 = vfx;
            }
        }
        return vfx_p1;
    }

    /// <summary>
    /// Snaps the tint to red, then blends back to the controller's tint over duration seconds,
    /// since elapsed grows by the frame's share of duration. Lerp clamps t, so the final frame
    /// lands on the original colour.
    /// </summary>
    public IEnumerator CharacterDamageTintCo(float duration)
    {
        Color original = WrestlerFightController.Instance.characterTintColor;
		Color damage_red = Color.red;

        if (material != null)
        {
            material.SetColor("_TintColor", damage_red);
            float elapsed = 0f;
            while (elapsed < 1)
            {
                elapsed += Time.deltaTime / duration;
                Color newcolor = Color.Lerp(damage_red, original, elapsed);
                material.SetColor("_TintColor", newcolor);
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// After 0.05 s it switches to the fill shader with a yellow fill. Each frame it moves
    /// _FillRatio from its current value toward 0.15 by the growing fraction, so the ratio nears
    /// 0.15 early. It then sets the shader found as originalShader.
    /// </summary>
    public IEnumerator CharacterAtkTintCo(float duration)
    {
        if (material != null)
        {
            yield return new WaitForSeconds(0.05f);
            Shader originalShader = Shader.Find("LORNETIA/Desaturate_Z");
            Shader fillShader = Shader.Find("LORNETIA/Desaturate_Fill_Z");
            material.shader = fillShader;
            material.SetFloat("_FillRatio", 0.0f);
            material.SetColor("_FillColor", Color.yellow);
            float elapsed = 0f;
            while (elapsed <= 1)
            {
                elapsed += Time.deltaTime / duration;
                if (material.shader == fillShader)
                {
                    float newVal = Mathf.Lerp(material.GetFloat("_FillRatio"), 0.15f, elapsed);
                    material.SetFloat("_FillRatio", newVal);
                }
                yield return null;
            }
            material.shader = originalShader;
        }
    }

    /// <summary>
    /// Creates the weapon under the right hand and gives it its own material copy, tinted in
    /// battle. It caches the model package and trail, and puts user weapons on the fighter's
    /// ability camera layer.
    /// </summary>
    public void AttachWeaponToHand(GameObject weaponPrefab)
    {
        GameObject weap = rightHand.InstantiateAsChild(weaponPrefab);
		
		// Make Material instance, for animdesat / glowpulse

        MaterialInstantiate(weap, true);

		if (SceneFlowManager.Instance.InBattleScene() && material_weapon != null)
		{
				WrestlerFightController.Instance.TintMaterial(material_weapon, WrestlerFightController.Instance.characterTintColor);
		}

		WeaponModelPackage = weap.GetComponent<ATLWeaponModelPackage>();

		//GET MELEE TRAIL EFFECT
		meleeTrailScript = GetComponentInChildren<MeleeWeaponTrail>(true);

		//character gun model...... set to ability cam layer...
		if (Type == PlayerType.User)
		{
			int tmpLayer = PlayerIndex + 1;	//USER are either 1,2 or 3. Layer naming convention is 1-based
			int lineTrailLayer = LayerMask.NameToLayer("BattleIntro_Cam" + tmpLayer);
			weap.ChangeLayer(lineTrailLayer);
		}
    }

	/// <summary>
	/// Instantiates the package prefab on the chosen hand, strips its children, and copies hit and
	/// behaviour data. The left-hand branch also moves WeaponModelPackage, so AttachWeaponToHand
	/// must have run first.
	/// </summary>
	public void WeaponAnimInit(GameObject weaponPrefab)
	{
		GameObject weap = null;

		if (!weaponPrefab.GetComponent<ATLWeaponPackage>().AttachLeftHand)
		{
			weap = rightHand.InstantiateAsChild(weaponPrefab);

		}
		else
		{
			weap = lefttHand.InstantiateAsChild(weaponPrefab);
			Transform weapon = WeaponModelPackage.transform;
			weapon.parent = lefttHand.transform;
			weapon.localPosition = Vector3.zero;
			weapon.localEulerAngles = Vector3.zero;
		}

		// Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
		// and every child is removed.
		for (int i = 0; i < weap.transform.childCount; i++)
		{
			Destroy(weap.transform.GetChild(i).gameObject);
		}

		WeaponPackage = weap.GetComponent<ATLWeaponPackage>();

		if (WeaponPackage != null)
		{
			HitEffectType = WeaponPackage.HitEffectType;
			HitEffectPrefab = WeaponPackage.HitEffectPrefab;
			OpponentAtkBehavior = WeaponPackage.OpponentAtkBehavior;

			if (SceneFlowManager.Instance.InBattleScene())
			{
				if (WeaponPackage.OpponentAtkBehavior == OpponentAttackBehavior.StepForward)
				{
					AtkPositionNode = CreateAttackPositionTransform(WeaponPackage.OpponentAtkBehavior);
				}

				// When several nodes match, the last one wins.
				for (int i = 0; i < MMFightCamera.Instance.AbilityCamNodes.Length; i++)
				{
					if (MMFightCamera.Instance.AbilityCamNodes[i].name.Contains(WeaponPackage.camPreset.ToString()))
					{
						camPresetIndex = i;
					}
				}
				lowerCam = WeaponPackage.LowerCam;
			}

			//set character offfset
			CharacterOffset charOffset = this.gameObject.GetComponent<CharacterOffset>();
			
			if (charOffset != null)
			{
				// Hand offset applies only to two-handed weapons with a non-zero HandWeaponOffset;
				// otherwise the offset component is turned off.
				if (!WeaponPackage.isOneHand && WeaponPackage.HandWeaponOffset != Vector3.zero)
				{
					charOffset.UpdateOffset(WeaponPackage.HandWeaponOffset);
					offsetNeeded = true;
					charOffset.onoff = true;
					if (WeaponPackage.AttachLeftHand)
					{
						charOffset.isForLeft = true;
					}
				}
				else
				{
					charOffset.onoff = false;
				}
			}
		}
	}

	/// <summary>
	/// Copies hit effect type and attack behaviour from an all-in-one package, and builds the
	/// attack node for StepForward in battle; HitEffectPrefab is left unchanged.
	/// </summary>
	public void ZombieInit(GameObject allInOneObj)
	{
		MMAllInOnePackage packageScript = allInOneObj.GetComponent<MMAllInOnePackage>();
		if (packageScript != null)
		{
			if (SceneFlowManager.Instance.InBattleScene() && packageScript.OpponentAtkBehavior == OpponentAttackBehavior.StepForward)
			{
				AtkPositionNode = CreateAttackPositionTransform(packageScript.OpponentAtkBehavior);
			}
			HitEffectType = packageScript.HitEffectType;
			OpponentAtkBehavior = packageScript.OpponentAtkBehavior;
		}
	}

	/// <summary>
	/// Toggles whole GameObjects rather than renderers, so other components on those objects turn
	/// on and off with them.
	/// </summary>
	public void HideCharacterObjects(bool _hide)
	{
		if (renderers == null)
		{
			renderers = this.GetComponentsInChildren<Renderer>();
		}
		
		foreach (Renderer render in renderers)
		{
			if (render != null)
			{
				render.gameObject.SetActive(!_hide);
			}
		}
	}

	/// <summary>
	/// Snaps the model to the camera's gun pose in world space.
	/// </summary>
	public void SetCharacterTransform()
	{
		this.transform.rotation = MMFightCamera.Instance.PlayerCharacterGunPos.transform.rotation;
		this.transform.position = MMFightCamera.Instance.PlayerCharacterGunPos.transform.position;
	}

	//INITIALIZE FOR SCENES
	public void InitForRoster(WrestlerItem _wrestler)
	{
		/// Add Materials that need to auto-release ///
		gameObject.AddComponent<AutoReleaseMaterial>();

		LowEndManager.FixShadersInWrestler(gameObject,false);	//Added for LowEnd Quality and in case we ever need to change materials one-by-one in the future.
		
		/// Set Layer ///
		gameObject.ChangeLayer(transform.parent.gameObject.layer);
	}

	/// <summary>
	/// Only has an effect after WeaponAnimInit set offsetNeeded and when a CharacterOffset exists.
	/// </summary>
	public void SetCharacterOffset(bool onoff)
	{
		if (offsetNeeded && gameObject.GetComponent<CharacterOffset>())
		{
			CharacterOffset charOffset = gameObject.GetComponent<CharacterOffset>();
			charOffset.onoff = onoff;
		}
	}

	/// <summary>
	/// Saves the start world pose, tweens to the attack target, and plays the attack animation.
	/// After a 0.25 s pause it starts the return tween; InPlace only plays the animation.
	/// </summary>
	public IEnumerator EnemyJumpToPlayer(float _time)
	{
		Vector3 rotStart = transform.eulerAngles;
		Vector3 posStart = transform.position;
		if (OpponentAtkBehavior != OpponentAttackBehavior.InPlace)
		{
			transform.localEulerAngles = Vector3.zero;
			Vector3 posEnd;
            if (OpponentAtkBehavior == OpponentAttackBehavior.StepForward && AtkPositionNode)
            {
                posEnd = this.AtkPositionNode.position;
            }
            else
            {
                posEnd = MMFightCamera.Instance.EnemyJumpTarget.transform.position;
            }


			// The same hashtable drives both tweens, so the rotation uses the same time and easing
			// as the move.
			Hashtable hash = new Hashtable();
			hash.Add("time", _time);
			hash.Add("easeType", iTween.EaseType.easeInOutExpo);
			hash.Add("position", posEnd);
			iTween.MoveTo(gameObject, hash);

            if (AtkPositionNode)
            {
                hash.Add("rotation", AtkPositionNode.eulerAngles);
            }
            else
            {
                hash.Add("rotation", MMFightCamera.Instance.EnemyJumpTarget.transform.eulerAngles);
            }
			iTween.RotateTo(gameObject, hash);

			yield return StartCoroutine(PlayAttackAnimation());

			yield return new WaitForSeconds(0.25f);
		}
		else
		{
			yield return StartCoroutine(PlayAttackAnimation());
		}

		/// Move Back ///
		StartCoroutine(DelayEnemyGoBack(_time, posStart, rotStart));
	}

	/// <summary>
	/// Tweens position and rotation back to the saved start pose over _time with the same easing;
	/// InPlace only yields one frame.
	/// </summary>
	private IEnumerator DelayEnemyGoBack(float _time, Vector3 _startPos, Vector3 _startRot)
	{
		if (OpponentAtkBehavior != OpponentAttackBehavior.InPlace)
		{
			Hashtable hash = new Hashtable();
			hash = new Hashtable();
			hash.Add("time", _time);
			hash.Add("easeType", iTween.EaseType.easeInOutExpo);
			hash.Add("position", _startPos);
			iTween.MoveTo(gameObject, hash);
			
			hash.Add("rotation", _startRot);
			iTween.RotateTo(gameObject, hash);
		}
		else
		{
			yield return null;
		}
	}
	/// <summary>
	/// Reads the stored Player rather than the argument. A skip-turns effect plays the stun and
	/// spawns one stun effect; otherwise the model returns to idle and the effect is removed.
	/// </summary>
	private void OnStatusEffectChanged(PlayerState player)
	{
        bool isSkipTurns = this.Player.HasRecurringEffect(RecurringEffectInfo.Types.SkipNumberOfTurns);
        if (isSkipTurns)
        {
			animator.SetTrigger("Stunned");
			animator.ResetTrigger("HR");
			animator.SetBool("HR_Special", true);
			if (VFXManager.Instance.StunVFX != null && currentStatusVFX == null)
			{
				currentStatusVFX = gameObject.InstantiateAsChild(VFXManager.Instance.StunVFX);
				currentStatusVFX.transform.localPosition = Vector3.zero;
				VFXManager.Instance.SetCamLayerMask(currentStatusVFX, this.Player, PlayerIndex);
			}
        }
        else
        {			
			animator.SetTrigger("Idle");
			animator.SetBool("HR_Special", false);
			ResetStatusEffect();
        }
	}

    /// <summary>
    /// After Destroy completes, Unity's null comparison treats currentStatusVFX as null, so a later
    /// stun can spawn a new effect.
    /// </summary>
    public void ResetStatusEffect()
    {
        if (currentStatusVFX != null)
        {
            Destroy(currentStatusVFX);
        }
    }

    /// <summary>
    /// The vector is built as (xOff, zOff, yOff), so the fixed 0.3 lands on the head's local y, the
    /// ±0.15 random goes on local z, and x ranges from 0 to 0.6.
    /// </summary>
    public Vector3 GetRandomDamageSpawnPosition()
    {
        float xOff, yOff, zOff;
        xOff = UnityEngine.Random.Range(0f, 0.6f);
        yOff = UnityEngine.Random.Range(-0.15f, 0.15f);
        zOff = 0.3f;
        Vector3 worldOff = new Vector3(xOff, zOff, yOff);
        return head.transform.TransformPoint(worldOff);
    }

	/// <summary>
	/// Runs in order none, falling, fallen, fading; only fallen allows DeathState_ReadyToFade to
	/// start the fade at once.
	/// </summary>
	public enum DeathState
	{
		none = 0,
		falling = 1,
		fallen = 2,
		fading = 3,
	}
}
