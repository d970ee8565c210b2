/*
 * Receives animation events from a character's clips and turns them into battle effects: camera
 * slow-motion and shake, weapon trails, muzzle flashes, per-shot damage, tints and sounds. The
 * model fetched in Awake supplies the effect assets and attach points that these handlers use.
 * GunFire and GunFireAttack both go through GunFireSingle. On an attack's first shot it counts the
 * same-named events in the firing clip, then carries mTotalHits and mDoneHits across calls, so the
 * controller's CanExitFlow stays false from the first shot until the last.
 */
using System;
using UnityEngine;
using MisaFen;

public class CharacterClipEventReceiver : MonoBehaviour
{
    // VARS ///////////////////////////////////////////////////////////////////
    private WrestlerModel model;

    // Attack VARIABLES ////////////////////////////////////////////////////////
    private GameObject muzzleVFX;

    /// <summary>
    /// Number of same-named fire events in the current clip; zero means no attack count is running.
    /// </summary>
    private int mTotalHits;
    /// <summary>
    /// Shots handled so far in the current attack; reset to zero together with mTotalHits when the
    /// two meet.
    /// </summary>
    private int mDoneHits;

    // METHODS ////////////////////////////////////////////////////////////////

    void Awake()
    {
        model = this.GetComponent<WrestlerModel>();
    }

    public void FreezeCam(AnimationEvent animationEvent)
    {
        StartCoroutine(Singleton<MMFightCamera>.Instance.AbilitySlowMoment());
    }

    /// <summary>
    /// Matches function names exactly, so a clip with three GunFire events and one GunFireAttack
    /// event gives 3 for "GunFire"; GunFireSingle uses this as the shot total.
    /// </summary>
    public int CountNamedClipEvents(AnimationClip clip, string ceName)
    {
        int count = 0;
        foreach (AnimationEvent ce  in clip.events)
        {
            if (ce.functionName == ceName)
                count++;
        }

        return count;
    }

    public void WeaponTrail(AnimationEvent animationEvent)
    {
        // Any nonzero intParameter starts the trail and zero ends it; nothing happens when the
        // model has no trail effect.
        bool OnOff = animationEvent.intParameter == 0 ? false : true;

        if (model.GetTrailEffect() != null)
        {     
            if (OnOff)
            {
                model.GetTrailEffect().TrailStart(model);
            }
            else
            {
                model.GetTrailEffect().TrailEnd();
            }
        }
    }

    public void GunFireStop(AnimationEvent animationEvent)
    {
        // Shows or hides the most recently spawned muzzle flash; it does nothing before the first
        // shot has created one.
        bool playIt = animationEvent.intParameter == 0 ? false : true;
        
        if (muzzleVFX)
        {
            muzzleVFX.SetActive(playIt);
        }
    }

    public void GunFire(AnimationEvent animationEvent)
    {
        GunFireSingle(animationEvent);
    }

    public void GunFireAttack(AnimationEvent animationEvent)
    {
        GunFireSingle(animationEvent, true);
    }

    private void GunFireSingle(AnimationEvent animationEvent, bool isShortAttack = false)
    {
        // The ability state is passed on to damage only while an ability is in use and its HUD
        // sequence is running; otherwise it is null.
        AbilityState abilityState = Singleton<WPGame>.Instance.usingAbility && Singleton<BattleHUDControllerATL>.Instance.IsInAbilitySequence() ? Singleton<WPGame>.Instance.currentAbilityState : null;
        // The portrait muzzle effect is only looked up for the user's short attacks; if the model
        // has none, the regular muzzle effect is used instead.
        bool isForP1Portrait = model.Player.Type == PlayerType.User && isShortAttack;
        P1_VFX_UI p1pMuzzleEffect = isForP1Portrait ? model.GetP1PortraitMuzzleEffect() : null;
        GameObject muzzleEffect = null;
        if (isForP1Portrait && p1pMuzzleEffect != null)
        {
            muzzleEffect = p1pMuzzleEffect.vfxPrefab;
        } else
        {
            muzzleEffect = model.GetMuzzleEffect();
        }
        GameObject muzzleAttach = model.GetMuzzleAttach();

        AnimationClip clip = animationEvent.animatorClipInfo.clip;
        // A new count starts when none is running or when this is the earliest event of its name
        // in the clip. A replay of the clip therefore starts from zero even if the previous play
        // ended before its last shot.
        if (mTotalHits == 0 || IsFirstNamedClipEvent(clip, animationEvent))
        {
            // Reads the clip that fired this event, and starts a fresh count on its first shot.
            mTotalHits = isShortAttack ? CountNamedClipEvents(clip, "GunFireAttack") : CountNamedClipEvents(clip, "GunFire");
            mDoneHits = 0;
        }

        PlayerState target = Singleton<WPGame>.Instance.GetCurrentTarget(model.Player);

        if (muzzleEffect != null && muzzleAttach != null)
        {
            // Fixed-position portrait effects spawn on the head, long attacks at the muzzle attach
            // point. Short attacks also spawn there and, when the weapon package aims at the
            // camera, are detached and turned toward a point 0.3 units below the fight camera.
            if (p1pMuzzleEffect != null && p1pMuzzleEffect.fixedPosition)
            {
                muzzleVFX = model.head.InstantiateAsChild(muzzleEffect);
            }
            else if (!isShortAttack)
            {
                muzzleVFX = muzzleAttach.InstantiateAsChild(muzzleEffect);
            } 
            else
            {
                // NOTE: This only applies to Short Attacks; aiming at the camera only if 'aim' is on.
                //
                muzzleVFX = muzzleAttach.InstantiateAsChild(muzzleEffect);
                if (model.WeaponPackage.P2AtkAimCam)
                {
                    muzzleVFX.transform.localEulerAngles = Vector3.zero; 
                    
                    muzzleVFX.transform.parent = null;

                    Vector3 _pos = Singleton<MMFightCamera>.Instance.FightCamCamera.transform.position;
                    _pos -= new Vector3(0, 0.3f, 0);

                    Vector3 _targetdirection = _pos - muzzleAttach.transform.position;

                    Quaternion _lookRotation = Quaternion.LookRotation(_targetdirection.normalized);

                    // Slerp with t = 1.0 yields exactly the look rotation; the next line then adds
                    // -90 degrees about local x.
                    muzzleVFX.transform.rotation = Quaternion.Slerp(muzzleVFX.transform.rotation, _lookRotation, 1.0f);
                    muzzleVFX.transform.localEulerAngles += new Vector3(-90, 0, 0);
                }
            }

            // The user's short-attack flashes are parented to that player's render camera when one
            // exists; all other flashes are left unparented in world space.
            if (isForP1Portrait)
            {
                Camera fightRenderCam = Singleton<MMFightCamera>.Instance.PlayerRenderCamera[model.PlayerIndex];
                if (fightRenderCam)
                {
                    muzzleVFX.transform.parent = fightRenderCam.transform;
                }
            } else
            {
                muzzleVFX.transform.parent = null;
            }

            muzzleVFX.gameObject.ChangeLayer(muzzleAttach.gameObject.layer);
            muzzleVFX.SetActive(true);

            StartCoroutine(model.ProjectileModelOff(1.5f));
        }

        if (mDoneHits == 0)
        {
            Singleton<WrestlerFightController>.Instance.CanExitFlow = false;
        }

        mDoneHits += 1;
        // Example: for a clip with three GunFire events, shots 1 and 2 leave isAllHitsDone false,
        // and the third makes 3 == 3. Damage is applied per shot for short attacks and for
        // opponent shots, passing the running hit number.
        bool isAllHitsDone = mDoneHits == mTotalHits;

        // NOTE: Apply Damage per hit so we can play Hit VFX relative to each "bullet"
        if (isShortAttack || model.Player.Type == PlayerType.Opponent)
        {
            // Applying damage to hearts on HUD via WrestlerFightController directly.
            Singleton<WrestlerFightController>.Instance.ApplyDamageAndPlayDamageVFX(model.Player, abilityState, target, mTotalHits, mDoneHits);
        }

        // On long attacks, every shot that targets the user shakes the camera.
        if (!isShortAttack && target.Type == PlayerType.User)
        {
            Singleton<MMFightCamera>.Instance.CameraShake(0.08f, 0.3f);
        }

        // The last shot resets both counters and lets the fight flow exit again; a short attack
        // also gets a final shake and marks the model as fired.
        if (isAllHitsDone)
        {
            mDoneHits = mTotalHits = 0;
            Singleton<WrestlerFightController>.Instance.CanExitFlow = true;

            if (isShortAttack)
            {
                Singleton<MMFightCamera>.Instance.CameraShake(0.07f, 0.3f);
                model.SetIsFired(true);
            }
        }
        
        // The attacker tint lasts 0.1 s for gunfire hits and 0.2 s for explosions; other hit types
        // get no tint.
        if (model.HitEffectType == AttackEffectType.GunFire)
        {
            StartCoroutine(model.CharacterAtkTintCo(0.1f));
        }
        else if (model.HitEffectType == AttackEffectType.Explosion)
        {
            StartCoroutine(model.CharacterAtkTintCo(0.2f));
        }
    }

    /// <summary>
    /// Returns true when no event with the same function name lies earlier in the clip, so two
    /// events at the same time both count as first.
    /// </summary>
    private bool IsFirstNamedClipEvent(AnimationClip clip, AnimationEvent animationEvent)
    {
        foreach (AnimationEvent ce in clip.events)
        {
            if (ce.functionName == animationEvent.functionName && ce.time < animationEvent.time)
                return false;
        }

        return true;
    }

    public void ExitCam(AnimationEvent animationEvent)
    {
        // Starts the model's exit-camera coroutine and marks the model as fired.
        StartCoroutine(model.ExitCamCo());
            
        model.SetIsFired(true);
    }

    public void PlayPkgSound(AnimationEvent animationEvent)
    {
        // intParameter picks the clip by index from the weapon package's AudioClips; a null entry
        // plays nothing.
        if (model != null && model.WeaponPackage != null && model.WeaponPackage.AudioClips.Length > 0)
        {
            var clip = model.WeaponPackage.AudioClips[animationEvent.intParameter];
            if(clip != null)
                Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Counts events in the firing clip that share this event's function name; with checkFloat
    /// true, only those whose floatParameter is nonzero are counted.
    /// </summary>
    public int GetDamageEventsCount(AnimationEvent animationEvent, bool checkFloat = false)
    {
        int result = 0;
        AnimatorClipInfo aci = animationEvent.animatorClipInfo;
        foreach (AnimationEvent ae in aci.clip.events)
        {
            if (!checkFloat)
            {
                if (ae.functionName == animationEvent.functionName)
                    result++;
            } else
            {
                if (ae.functionName == animationEvent.functionName && ae.floatParameter != 0)
                    result++;
            }
        }

        return result;
    }
	
	/// <summary>
	/// Uses the event's intParameter as the sound index and its floatParameter as the pitch
	/// adjustment.
	/// </summary>
	public void PlayIndexedGenericSound(AnimationEvent animationEvent) {
		PlayGenSound (animationEvent.intParameter, animationEvent.floatParameter);
	}

	public void PlayGenSound(int index, float pitchAdjust=0.0f){
		Singleton<LORNETIASoundPlayer>.Instance.PlayIndexedGenericSound(index, pitchAdjust);
	}
}
