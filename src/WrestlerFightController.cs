/*
 * Runs the visual side of a fight. It keeps the spawned wrestler models in two lists indexed by
 * player type, loads the battle background and per-player animation packages, fires animator
 * triggers, and plays damage sequences whose damage numbers come from WPGame. Damage flows from
 * PlayDamageSequence to PlayDamageCo, then ApplyDamageAndPlayDamageVFX, then PlayDamageReactions,
 * which calls PlayHitReaction and AttackHitVFX. Update polls mIsAnimSequenceFinished and, only
 * while CanExitFlow is true, fires onAnimSequenceFinished once and empties it. A callback
 * therefore has to be registered before OnAnimSequenceCompleted is signalled. Outline flashing
 * shares the isOutlineFlashing flag between FlashOutline and FlashRoutine.
 */
using UnityEngine;
using System.Collections;
using MisaFen;
using System.Collections.Generic;
using LORNETIA_Scripting_Language;

public class WrestlerFightController : Singleton<WrestlerFightController> {

	public const string PH_Character = "PlaceholderPackages/PH_Character";
	public const string PH_ZombieAllInONe = "PlaceholderPackages/PH_Zmb_AllInOnePackage";
	public const string PH_HumanWeapon = "PlaceholderPackages/PH_WeaponPackage";
	public const string PH_HumanWeaponModel= "PlaceholderPackages/PH_WeaponModelPackage";

	/// <summary>
	/// Indexed by (int)PlayerType; index 1 is the list DestroyOpponentModels empties. Entries may
	/// be null, and every lookup and iterator here skips null entries.
	/// </summary>
	public List<WrestlerModel>[] WrestlersByType = new List<WrestlerModel>[2] { new List<WrestlerModel>(), new List<WrestlerModel>() };

	public Transform BackgroundSpawnPoint;
	public Transform[] WrestlerSpawnPoints;

	// Wrestler anims, temporary vars;
	protected bool mAnimEventInterrupt = false;

	public int[] ComboVariationCount;
	public int PinVariationCount = 3;
	public int VictoryVariationCount = 3;

	public bool AllowTurnInterrupt = true;
		

	public RuntimeAnimatorController StyleOverrideController;
	public RuntimeAnimatorController StyleOverrideCamController;
	public RuntimeAnimatorController WeaponOverrideController;

    /// <summary>
    /// Update sets this to null each time it fires, so a subscription lasts for one completed
    /// sequence only.
    /// </summary>
    event EventDelegate.Callback onAnimSequenceFinished;

	public ATLBattleBGModel BattleBGModel;

    public float wrestler_anim_skip_value = 0.1f;

    public GameObject ShadowBlobPrefab;
    public Transform TargetReticleRoot;

	public AudioClip zombieAttackSound;

	/// <summary>
	/// Gates Update's dispatch of onAnimSequenceFinished; PlayDamageCo clears it during the ability
	/// hit loop so finish callbacks wait until every hit has been applied.
	/// </summary>
	public bool CanExitFlow;

	public void SetAnimEventInterrupt(bool flag) {
		mAnimEventInterrupt = flag;
	}

	public bool GetAnimEventInterrupt() {
		return mAnimEventInterrupt;
	}

	public void ShowTargetReticle (Vector3 _pos) {
		TargetReticleRoot.gameObject.SetActive(true);
		TargetReticleRoot.position = _pos;
		// Rotation is reset because Update spins the reticle 0.5 degrees around Y every frame it
		// exists.
		TargetReticleRoot.localEulerAngles = Vector3.zero;
		iTween.PunchScale(TargetReticleRoot.gameObject, new Vector3(1.07f, 1.07f, 1.07f), 0.5f);
	}

	public void HideTargetReticle () {
		TargetReticleRoot.gameObject.SetActive(false);
	}

	protected override void Awake() {
		base.Awake();
	}

	// for exiting;
	public void DestroySS() {
		// Model GameObjects are destroyed but the lists are not cleared; later lookups rely on the
		// null checks, which Unity's overloaded equality answers true for destroyed objects.
		for(int i = 0; i < WrestlersByType.Length; ++i) {
			foreach(var character in WrestlersByType[i]) {
				if(character != null) {
					GameObject.Destroy(character.gameObject);
				}
			}
		}


		// Each player's character and all-in-one bundles are unloaded from the equipped skin
		// visual, plus the weapon bundle only when a weapon item is returned.
		foreach(var player in WPGame.Instance.AllPlayers) {
            if(player != null) {
                player.Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.CHARACTER);
                player.Wrestler.EquipedSkinVisual.UnloadODBAssetBundle(ODBPackageType.ALLINONE);
                // added support for ODB wep prefab;
                var wepItem = player.Wrestler.GetEquippedWeapon(true);
                if(wepItem != null) {
                    wepItem.Weapon.UnloadweaponAssetBundle();
                }
            }
		}
	}

	public void DestroyOpponentModels() {
		for(int i = 0; i < WrestlersByType[1].Count; ++i) {
			if(WrestlersByType[1][i] != null) {
				GameObject.Destroy(WrestlersByType[1][i].gameObject);
			}
		}
		// Clearing after destroying means later opponent lookups start from an empty list instead
		// of walking destroyed entries.
		WrestlersByType[1].Clear();
	}

	public IEnumerator LoadBattleBG(QuestData _qData) {
		var bgBundle = _qData.bgAssetBundle;
		// The bundle type is decided once here and reused for the LoadResource call below.
		AssetBundleType i = MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadSSFromODB() ? AssetBundleType.ODB : AssetBundleType.Resources;
		// Only in ODB mode with no cached bundle does the coroutine wait for the async load, which
		// stores its result on _qData; the next line re-reads it from there.
		if(MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadSSFromODB() && bgBundle == null) {
            // Load and cached to _qData;
           yield return _qData.LoadBattleBGAssetBundleAsync();
        }
		// just to refresh for safety;
		bgBundle = _qData.bgAssetBundle;
		// Path repeats the background name, e.g. BattleBG "Arena" gives "BattleBG/Arena/Arena". If
		// nothing loads, no background is spawned and BattleBGModel and characterTintColor keep
		// their previous values.
		var BattleBG = MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadResource(bgBundle, "BattleBG/" + _qData.BattleBG + "/" + _qData.BattleBG, i);
		if(BattleBG != null)
		{
			var bg = UnityExtensions.InstantiateAsChild(BackgroundSpawnPoint, BattleBG) as GameObject;
			BattleBGModel = bg.GetComponent<ATLBattleBGModel>();
			// Copies the background's tint so later TintRenderers calls match this background.
			characterTintColor = BattleBGModel.characterTintColor;
			Singleton<WrestlerFightController>.Instance.BattleBGModel.HideInactiveWaves(0);
		}
    }

	public WrestlerModel GetWrestlerModel(PlayerState _player) {
		// Searches only the list for the player's own type; returns null when no model matches.
		WrestlerModel wrestler = WrestlersByType[(int)_player.Type].Find(m => m != null && m.Player == _player);

		return wrestler;
	}

	public WrestlerModel GetWrestlerModel(Animator _animator) {
		// Searches both lists in index order and returns the first model whose animator matches,
		// or null.
		for(int i = 0; i < 2; ++i) {
			var wrestler = WrestlersByType[i].Find(m => m != null && m.animator == _animator);
			if(wrestler != null) {
				return wrestler;
			}
		}

		return null;
	}

	/// <summary>
	/// Lazy iterator: models are checked as the caller enumerates, so activating or deactivating
	/// one mid-loop changes what is yielded.
	/// </summary>
	public IEnumerable<WrestlerModel> GetActiveWrestlerModels() {
		foreach(var characters in WrestlersByType) {
			foreach(var character in characters) {
				if(character != null && character.gameObject.activeSelf) {
					yield return character;
				}
			}
		}
	}

	public IEnumerable<WrestlerModel> GetActiveWrestlerModels(PlayerType playerType) {
		foreach(var character in WrestlersByType[(int)playerType]) {
			if(character != null && character.gameObject.activeSelf) {
				yield return character;
			}
		}
	}

	/// <summary>
	/// Precondition: a model exists for _player, since GetWrestlerModel returns null otherwise.
	/// </summary>
	public Animator GetAnimator(PlayerState _player) {
		WrestlerModel m = GetWrestlerModel(_player);
		return m.animator;
	}

	/// <summary>
	/// Starts as opaque white and is overwritten by LoadBattleBG from the background model.
	/// </summary>
	public Color characterTintColor = new Color(1f, 1f, 1f, 1f); 

	// use at runtime;
	public void TintRenderers(GameObject tintobj) {		
		// GetComponentsInChildren without arguments skips inactive children; sharedMaterial is
		// edited, so every object using the same material receives the tint.
		Renderer[] allRenderers = tintobj.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in allRenderers)
		{
			r.sharedMaterial.SetColor("_TintColor", characterTintColor);
		}
	}

	public void TintMaterial(Material mat, Color tintColor) {
		mat.SetColor("_TintColor", tintColor);
	}


	/// <summary>
	/// Passes the target animator's controller first and the fight camera's controller second, so
	/// one package load covers both the character and the camera.
	/// </summary>
	IEnumerator LoadRuntimeODBAnimSingleCo(ODBPackageInfo info) {
		var target_anim_source = info.animator;
		var ctlrs = new List<RuntimeAnimatorController>();
		var ctlr = target_anim_source.runtimeAnimatorController;
		ctlrs.Add(ctlr);

		var camera_anim_source = Singleton<MMFightCamera>.Instance.FightCam;
		var ctlrCam = camera_anim_source.runtimeAnimatorController;
		ctlrs.Add(ctlrCam);

		yield return StartCoroutine(Singleton<ODBManager>.Instance.LoadODBPackageCo(ctlrs, info));
	}

	bool IsAbilityBundleLoadDone() {
		// Also true when both counters are zero.
		return mLoadCount == mLoadDoneCount;
	}

	int mLoadCount, mLoadDoneCount;

	/// <summary>
	/// The model comes from _model when given, otherwise it is looked up by player.
	/// </summary>
	public IEnumerator LoadRuntimeAllInOneAnimations(PlayerState _player, WrestlerModel _model = null) {
		var model = _model == null ? Singleton<WrestlerFightController>.Instance.GetWrestlerModel(_player) : _model;
		var clone_anim = GameObject.Instantiate(Singleton<WrestlerFightController>.Instance.StyleOverrideController); // applicable to all; anyState if target anim doesn't have anti-ability defence
		// The clone is handed to the model before the package infos are built, so the infos read
		// model.animator after the cloned controller is in place.
		model.SetClonedAnimator(clone_anim);
		var infos = new List<ODBPackageInfo>();
		// Human characters load the weapon model package and then the weapon package; every other
		// character type loads the single all-in-one package.
		if(_player.Wrestler.Form.SSGroup.CharacterType == CharacterType.Human) {
            infos.Add(new ODBPackageInfo(ODBPackageType.WEAPON_MODEL, _player, model.gameObject, model.animator));
			infos.Add(new ODBPackageInfo(ODBPackageType.WEAPON, _player, model.gameObject, model.animator));
		} else {
            infos.Add(new ODBPackageInfo(ODBPackageType.ALLINONE, _player, model.gameObject, model.animator));
		}
        foreach(var info in infos) {
			// Each package finishes loading before the next starts.
			yield return StartCoroutine(LoadRuntimeODBAnimSingleCo(info));
        }
    }

	void Start() {
	}

	public void ReplaceAnimSequenceFinishCallback(EventDelegate.Callback _callback_from, EventDelegate.Callback _callback_to) {
		// Removing a callback that was never added does nothing, so this also works as a plain
		// add.
		onAnimSequenceFinished -= _callback_from;
		onAnimSequenceFinished += _callback_to;
	}

	public void SetAnimSequenceFinishCallback(EventDelegate.Callback callback) {
		// Callbacks accumulate; adding the same one twice makes it run twice when the sequence
		// finishes.
		onAnimSequenceFinished += callback;
	}

	public void PlayWrestlerAnimsNew(AnimTriggerInfo info) {
		PlayAnim(info);
	}

	public void PlayAnim(AnimTriggerInfo info) {
		if(info.animator == null) {
			return;
		}
		// just cache the old ones, you don't have to worry since it'll be overwritten regardlessly;
		if(info.IntParams.Count > 0) {
			foreach(var kvp in info.IntParams) {
				info.animator.SetInteger(kvp.Key, kvp.Value);
			}
		}
		if(info.FloatParams.Count > 0) {
			foreach(var kvp in info.FloatParams) {
				info.animator.SetFloat(kvp.Key, kvp.Value);
			}
		}
		info.animator.SetTrigger(info.trigger_name);
	}

	public void PlayAnim(Animator anim, string triggerName, float var = 0f) {
		if(anim == null) {
			return;
		}
		var = 0f;
		anim.SetTrigger(triggerName);
	}

	private bool mIsAnimSequenceFinished = false;

	public void OnAnimSequenceCompleted() {
		// Only raises the flag; callbacks run on the next Update where CanExitFlow is true and the
		// tutorial is not paused.
		mIsAnimSequenceFinished = true;
	}

	// Description	: For animation events to invoke after a specified time delay.
	public IEnumerator OnAnimSequenceCompletedCo(float timer) {
		// WaitForSeconds runs on scaled game time.
		yield return new WaitForSeconds(timer);
		OnAnimSequenceCompleted();
	}

	public void ForceTriggerAllWrestlers(string trigger) {
		Animator a;
		// Only active, non-null models with an animator receive the trigger.
		foreach(var model in GetActiveWrestlerModels()) {
			a = model.animator;
			if(a == null) {
				continue;
			}
			a.SetTrigger(trigger);
		}	
	}

	public void SetPinAlert(bool flag) {
		Animator a;
		foreach(var model in GetActiveWrestlerModels()) {
			a = model.animator;
			if(a == null) {
				continue;
			}
			// Writes the same bool to every active model, so one call switches the pin alert for
			// both sides.
			a.SetBool("Pin_Alert", flag);
		}
	}

	public void PlayerResurrect() {
		foreach(var _m in GetActiveWrestlerModels(PlayerType.User)) {
			var model = _m;
			// Reads the Animator component from the model's GameObject rather than the
			// model.animator field.
			var animator = model.GetComponent<Animator>();

			animator.SetTrigger("Idle");
			// Clears the model's desaturation before the background is undimmed below.
			model.ImpactDesat(false);
		}
		DimBackgroundDefeat(false);
	}

	public void SuperSlowMo(bool _enable) {
		float sampleRate = _enable ? Singleton<MMFightCamera>.Instance.SlowSpeed : 1f;
		// FindObjectsOfType returns every active Animator in the scene, so the camera and effects
		// slow down along with the wrestlers. For example, a SlowSpeed of 0.2 runs all of them at
		// a fifth of normal speed; disabling sets each back to 1.
		var models = GameObject.FindObjectsOfType<Animator>();
		foreach(var model in models) {
			model.speed = sampleRate;
		}
	}

	public void DimBackgroundDefeat(bool _dim) {
		// A null config passed to ImpactDesatCo is how the background is undimmed.
		var techDesatConfig = !_dim ? null : Singleton<VFXManager>.Instance.DefeatBackgroundSet;
		Singleton<VFXManager>.Instance.ImpactDesatCo(techDesatConfig, BackgroundSpawnPoint.gameObject, false);
	}

	public float outlineFlashDuration = 0.7f;
	public Color outlineFlashColor = Color.red;
	public float outlineFlashThickness = 100f;
	/// <summary>
	/// Shared with FlashRoutine: its loop runs while this is true and ends on the frame after
	/// FlashOutline(false) clears it.
	/// </summary>
	bool isOutlineFlashing = false;

	/// <summary>
	/// Written back to every renderer when the flash is disabled.
	/// </summary>
	public Color matOriginalOutlineColor;
	public float matOriginalOutlineWidth;

	// Works with either player. Creates a flashing "heartbeat" outline around them.
	public void FlashOutline (bool _enable, PlayerState _player) {
		// Precondition: a model exists for _player.
		WrestlerModel model = GetWrestlerModel(_player);

		// If any renderer's material lacks either outline property, nothing is changed.
		// Renderer.material gives each renderer its own material instance, so other objects are
		// not affected.
		foreach (Renderer rend in model.renderers) {
			if(!rend.material.HasProperty("_OutlineColor") || !rend.material.HasProperty("_Outline")) {
				return;
			}
		}

		if (_enable) {
			foreach (Renderer rend in model.renderers) {
				rend.material.SetColor ("_OutlineColor", outlineFlashColor);
				rend.material.SetFloat ("_Outline", outlineFlashThickness);
			}

			isOutlineFlashing = true;
			StartCoroutine (FlashRoutine(model));
		}
		else {
			isOutlineFlashing = false;
			foreach (Renderer rend in model.renderers) {
				rend.material.SetColor ("_OutlineColor", matOriginalOutlineColor);
				rend.material.SetFloat ("_Outline", matOriginalOutlineWidth);
			}
		}
	}

	IEnumerator FlashRoutine (WrestlerModel model) {
		foreach (Renderer rend in model.renderers) {
			if(!rend.material.HasProperty("_OutlineColor")) {
				yield break;
			}
		}
		// timeElapsed ping-pongs between 0 and outlineFlashDuration while the colour is lerped
		// from red to black. With 0.7 s it reaches black at 0.7 s and is back at red at 1.4 s. The
		// red here is Color.red, not outlineFlashColor.
		bool increment = true;
		float timeElapsed = 0f;

		while (isOutlineFlashing) {
			Color currentColor = Color.Lerp (Color.red, Color.black, timeElapsed / outlineFlashDuration);

			foreach (Renderer rend in model.renderers) {
				rend.material.SetColor("_OutlineColor", currentColor);
			}

			timeElapsed = increment ? timeElapsed + Time.deltaTime : timeElapsed - Time.deltaTime;

			// Clamping at each end flips the direction, so the phase never runs past the lerp
			// range.
			if (timeElapsed >= outlineFlashDuration) {
				timeElapsed = outlineFlashDuration;
				increment = false;
			} 
			else if (timeElapsed <= 0f) {
				timeElapsed = 0f;
				increment = true;
			}

			yield return null;
		}
	}


	void Update () {
		// A tutorial pause halts both the callback dispatch and the reticle spin.
		if(WPGame.tutorialPause) {
			return;
		}
		if(mIsAnimSequenceFinished && CanExitFlow) {
			mIsAnimSequenceFinished = false;
			var tmp = onAnimSequenceFinished;
			if(tmp != null) {
				// The event is copied and emptied before the call, so callbacks that subscribe
				// during dg are kept for the next sequence instead of being wiped.
				var dg = (EventDelegate.Callback)tmp.Clone();
				onAnimSequenceFinished = null;
				dg();
			}
		}

		if (TargetReticleRoot != null) {
			// Spins 0.5 degrees per frame, so the spin speed follows the frame rate.
			TargetReticleRoot.localEulerAngles += new Vector3 (0f, 0.5f, 0f);
		}
	}

	public IEnumerator PlayFidget(Animator animator, float timer){
		yield return new WaitForSeconds(timer);
		// Re-checked after the wait because the animator may have been disabled meanwhile.
		if (animator.isActiveAndEnabled){
			animator.SetTrigger("Fidget");
		}
	}

	/// para: _player is the character who causes damage.
	public void PlayDamageSequence(AnimTriggerInfo _info, PlayerState _damagedCharacter, EventDelegate.Callback callback = null, EventDelegate.Callback cameraSwitchDoneCallback = null) {
		// The travel time is fixed at 0.1 s.
		StartCoroutine(PlayDamageCo(_info, 0.1f, _damagedCharacter, callback, cameraSwitchDoneCallback));
	}

	IEnumerator PlayDamageCo(AnimTriggerInfo _info, float _travelTime, PlayerState _damagedCharacter, EventDelegate.Callback callback, EventDelegate.Callback cameraSwitchDoneCallback = null) {
        var attacker = _info.player;
        var abilityState = _info.ability;
        bool isAttackAfterAbility = _info.isAttackAfterAbility;
		var totalHits = 0;

		bool isOpponentHuman = attacker != null && attacker.Type == PlayerType.Opponent && attacker.Wrestler.Form.SSGroup.CharacterType == CharacterType.Human; 
		bool isShortAttack = attacker != null && abilityState == null;
		bool isZombie = attacker != null && (attacker.Wrestler.Form.SSGroup.CharacterType == CharacterType.Zombie);
		var portrait = attacker != null ? BattleHUDControllerATL.Instance.GetHeroPortrait(attacker) : null;

		// Zombie attackers, and opponent humans attacking without an ability, play the attack
		// sound and jump to the target with the reticle shown; this branch applies no damage
		// itself.
		if(isZombie || (isOpponentHuman && (bool)isShortAttack == true)) {
			var model = GetWrestlerModel(attacker);
			var target = WPGame.Instance.GetCurrentTarget(attacker);

			Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(zombieAttackSound, false);

			BattleHUDControllerATL.Instance.SetPlayerTargetReticlePosition(target);
			BattleHUDControllerATL.Instance.ShowPlayerTargetReticle(true);

			if(model != null) {
				yield return StartCoroutine(model.EnemyJumpToPlayer(_travelTime));
			}

			BattleHUDControllerATL.Instance.ShowPlayerTargetReticle(false);
		} 

		// Not zombie but still quick
		else {
            bool isPassive = abilityState != null && (bool)abilityState.Item.isPassive;
            // play the ability anim;
            if(attacker != null && abilityState != null && !isPassive) {
                Camera camAbility = null;
                int additionalLayer = 0;
                // Process layer mask for the animation;
                if(attacker.Type == PlayerType.User) {
                    camAbility = MMFightCamera.Instance.FightCamCamera;
                    if(camAbility != null) {
                        // Teammate index 0 gives id 1 and the layer "BattleIntro_Cam1", whose bit
                        // is added to the fight camera's culling mask.
                        int id = Singleton<WPGame>.Instance.GetTeammateIndex(attacker) + 1;
                        additionalLayer = 1 << LayerMask.NameToLayer("BattleIntro_Cam" + id.ToString());
                        camAbility.cullingMask += additionalLayer;
                    }
                }

                WrestlerModel model = GetWrestlerModel(attacker);

                if(model != null && !isZombie) {
                    if(attacker.Type == PlayerType.User) {
                        // The user's ability banner plays only after their portraits have finished
                        // hiding.
                        System.Action finishcb = delegate {
                            BattleHUDControllerATL.Instance.PlayAbilityBanner(abilityState);
                        };

                        BattleHUDControllerATL.Instance.ShowPortraits(false, PlayerType.User, finishcb);
                    }

                    // Hide opponent portraits
                    BattleHUDControllerATL.Instance.ShowPortraits(false, PlayerType.Opponent);

                    yield return StartCoroutine(model.PlayAttackAnimation(true));

                    if(cameraSwitchDoneCallback != null) {
                        cameraSwitchDoneCallback.Invoke();
                        // Set to null after the call so the final invocation after the branches
                        // does not run it again.
                        cameraSwitchDoneCallback = null;
                    }

                    // START block damage coroutine
                    CanExitFlow = false;

                    if(attacker.Type == PlayerType.User) {
                        // Example: 3 hits with a 0.2 s interval apply hits 1, 2 and 3 at 0.2, 0.4
                        // and 0.6 s. Only user attackers apply ability hits here.
                        totalHits = model.GetAbilityTotalHitCount();
                        float interval = model.GetAbilityHitInterval();
                        for(int i = 1; i <= totalHits; i++) {
                            yield return new WaitForSeconds(interval);
                            ApplyDamageAndPlayDamageVFX(attacker, abilityState, _damagedCharacter, totalHits, i);
                        }
                    }

                    // END block damage coroutine
                    CanExitFlow = true;
                }
            } else {
                WrestlerModel model = null;
                if(attacker != null) {
                    model = GetWrestlerModel(attacker);

                    if(model != null && !isZombie) {
                        if(portrait != null) {
                            // The portrait stays in quick-attack mode until
                            // DelayUnsetIsQuickAttack sees the animation finish.
                            portrait.SetQuickAttack(true);
                        }
                        yield return StartCoroutine(model.PlayAttackAnimation());
                    }
                } else if(_damagedCharacter != null) {
                    if(isPassive) {
                        _travelTime = Mathf.Max(_travelTime, 0.7f);
                    }
                    // With no attacker, one hit lands after 0.1 s; hit 1 of 1 counts as the final
                    // hit.
                    totalHits = 1;
                    yield return new WaitForSeconds(0.1f);
                    ApplyDamageAndPlayDamageVFX(attacker, abilityState, _damagedCharacter, totalHits, 1);
                }
            }
		}

		if(_damagedCharacter.Eliminated) {
			// The extra half second after an ability follow-up lets the defeat reaction start
			// before callbacks run.
			if(isAttackAfterAbility) yield return new WaitForSeconds(0.5f);
		}

		if(cameraSwitchDoneCallback != null) {
			cameraSwitchDoneCallback();
		}

		if(callback != null) {
			callback();
		}

		// Started for every attacker, so every branch that had one resets its portrait's
		// quick-attack state.
		if(attacker != null) StartCoroutine(DelayUnsetIsQuickAttack(attacker));
	}

	// Only unset quick attack once the attack animation is done
	IEnumerator DelayUnsetIsQuickAttack(PlayerState attacker) {

		WrestlerModel model = GetWrestlerModel(attacker);

		// Polls each frame until SetYieldForAnimation clears the model's flag. Precondition: a
		// model exists for attacker.
		while(model.ShouldYieldForAnimation) {
			yield return null;
		}
		
		var portrait = BattleHUDControllerATL.Instance.GetHeroPortrait(attacker);
		if(portrait != null) portrait.SetQuickAttack(false);
	}

	public void ApplyDamageAndPlayDamageVFX(PlayerState _attackingPlayer, AbilityState _abilityState, PlayerState _targetPlayer, int _totalHits = 1, int _hitCount = 1) {
		bool targetHasDodge = _targetPlayer.HasRecurringEffect(RecurringEffectInfo.Types.Dodge);
		bool hasAutoDodge = false;

		// only applies for zombie character 
		if(_targetPlayer.Type == PlayerType.User && _attackingPlayer != null)
		{
			// Auto-dodge applies only when a zombie attacks a user-side target.
			hasAutoDodge = _attackingPlayer.Wrestler.Form.SSGroup.CharacterType == CharacterType.Zombie;			
		}

		// Zero or negative totals become 1, which keeps the division below safe and makes every
		// hit final.
		if(_totalHits <= 0)
			_totalHits = 1;

		// apply damage
		bool isFinalHit = _hitCount >= _totalHits;
		int amount = 0;
		// Damage lands on the final hit only, or on every hit in the auto-dodge case when the
		// target has no Dodge effect. Other hits leave amount at 0, but a label is still spawned
		// for them.
		if(isFinalHit || (hasAutoDodge && !targetHasDodge)) {
			// Integer division: with 3 hits, percent is 33, and a boosted value of 250 gives
			// 250*33/100 = 82 on each hit; outside auto-dodge, the final hit gets all 250.
			int percent = hasAutoDodge ? 100 / _totalHits : 100;
			var abstate = _abilityState;
			if(abstate != null) {
				int total_val = abstate.CalcDamageBoosted();
				amount = ((int)(total_val * percent) / 100);
				amount = WPGame.Instance.ApplyDamage(_attackingPlayer, _targetPlayer, amount, false, true);
			} else {
				amount = WPGame.Instance.OnAttackAnimationEvent(_attackingPlayer, percent, false);
			}
		}
		BattleMessagesController.Instance.SpawnDamageLabel(_attackingPlayer, _targetPlayer, amount);

		// Play VFX on final hit
		if(isFinalHit) {
			BattleHUDControllerATL.Instance.TransferAttackValueOnPortrait(_attackingPlayer);
		}

		//Damage reaction
		bool playReaction = targetHasDodge == false || amount > 0;
		if(playReaction) PlayDamageReactions(_attackingPlayer, _targetPlayer, _hitCount);
	}

	/// <summary>
	/// Handles all characters reaction on damaged.
	/// </summary>
	/// <param name="_attackingPlayer">who caused the damage;</param>
	/// <param name="_targetPlayer">who receives the damage;</param>
	public void PlayDamageReactions(PlayerState _attackingPlayer, PlayerState _targetPlayer, int _hitCount = 1) {
		BattleHUDControllerATL.Instance.ShakePortraitOnDamage(_targetPlayer);
		bool playReaction = false;
		// Multi-hit attacks play one hit reaction, on the first hit or when the target is
		// eliminated, while the portrait shake and hit VFX run on every hit.
		if(_hitCount == 1 || _targetPlayer.Eliminated) {
			playReaction = true;
		}
		if(playReaction) {
			PlayHitReaction(_targetPlayer);
		}

		AttackHitVFX(_attackingPlayer, _targetPlayer);
	}

	/// <summary>
	/// Play hit reaction on playerState;
	/// </summary>
	/// <param name="_damagedCharacter">who receives the damage;</param>
	public void PlayHitReaction(PlayerState _damagedCharacter, int _hr_variation = 1) {
		var model = Singleton<WrestlerFightController>.Instance.GetWrestlerModel(_damagedCharacter);
		//dont play hit reaction if the character is defeat or resist
		if(model == null || model.deathState != WrestlerModel.DeathState.none) {
			return;
		}

		var reaction = "HR";
		// Elimination swaps the trigger to DEFEAT and resets status effects before the death state
		// starts.
		if(_damagedCharacter.Eliminated) {
			reaction = "DEFEAT";
			// rollback to base controller;
			model.ResetStatusEffect();
			model.DeathState_WaitForFalling();
		}

		// HR_Var is sent as a float parameter, so PlayAnim sets it before firing the trigger.
		var _info = new AnimTriggerInfo(model.animator, _damagedCharacter, reaction, null, new Dictionary<string, float>(){{"HR_Var", _hr_variation}});
		PlayWrestlerAnimsNew(_info);
	}

	public void AttackHitVFX(PlayerState _attackerPlayer, PlayerState _targetPlayer) {
		var attacker = _attackerPlayer == null ? null : Singleton<WrestlerFightController>.Instance.GetWrestlerModel(_attackerPlayer);

		// Without an attacker model the hit effect type is None.
		AttackEffectType hitEffectType = attacker != null ? attacker.HitEffectType : AttackEffectType.None;

		// playVFX
		if(_targetPlayer.Type == PlayerType.Opponent) {

			var recipient = Singleton<WrestlerFightController>.Instance.GetWrestlerModel(_targetPlayer);
			if(recipient != null)
			{
				Singleton<VFXManager>.Instance.PlayBlood(recipient, hitEffectType);
			}
		} else {
			var heroPortrait = BattleHUDControllerATL.Instance.GetHeroPortrait(_targetPlayer);
			Singleton<VFXManager>.Instance.PlayBlood(heroPortrait, hitEffectType);
		}
	}

	public void SetYieldForAnimation(Animator animator, bool _yield) {
		// Does nothing when the animator belongs to no tracked model.
		WrestlerModel model = GetWrestlerModel(animator);
		if(model != null) {
			model.ShouldYieldForAnimation = _yield;
		}
	}
}
