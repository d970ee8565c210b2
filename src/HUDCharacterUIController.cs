/*
 * Drives one character's battle HUD card: the portrait, health bar, ability charge bar, passive
 * countdown, status-effect icons, running attack total and RPS bonus arrows. Populate must run
 * first with a PlayerState. It subscribes to that player's status-effect event, applies colours
 * and icons, and snaps every bar to the current values. After that, an outside caller invokes
 * LORNETIAUpdate each frame, which eases the health and ability bars toward the targets set by
 * PopulateHealth and PopulateActiveAbilities and refreshes the portrait and RPS tweens. Tap and
 * hold handlers route input to ability use, targeting or character info through the WPGame and
 * BattleHUDControllerATL singletons.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDCharacterUIController : MonoBehaviour
{
	/// <summary>
	/// Only read and written through the two accessors below; nothing else in this class consults
	/// it.
	/// </summary>
	private bool isInQuickAttack = false;
	public void SetQuickAttack(bool _val) { isInQuickAttack = _val;  }
	public bool GetIsQuickAttack() { return this.isInQuickAttack;  } 

	[Header("Character Info")]
	public Image charPortrait;
	public RawImage charRenderPortrait;
	public LORNETIATextMeshProUGUI charNameText;

	[Header("Ability Info")]
	public Image[] weaponIcon;
	public Image passiveAbilIcon;
	public Image abilityBarFill;
	public Image abilityBarFillBG;
	public Image[] classColorImages;
	public GameObject passiveTimerObj;
	public GameObject hideAbilityFillObj;
	public LORNETIATextMeshProUGUI passiveTimerText;
	public UITweenController abilityFillTween;
	public Image abilityFillTweenImage;
	public UITweenController abilityReadyTween;
	public UITweenController abilityUnreadyTween;
	public UITweenController abilityUseTween;

	public UITweenController passiveTickTween;
	public UITweenController passiveTriggerTween;
	public UITweenController passiveReadyTween;
	public UITweenController passiveUnreadyTween;

	[Header("Status Info")]
	public Image healthBarFill;
	public LORNETIATextMeshProUGUI healthAmtText;

	public Transform statusEffectGrid;
	public GameObject statusEffectPrefab;
	/// <summary>
	/// Cap on status tiles. When there are more effects than this, the last slot becomes a counter
	/// tile instead of an effect tile.
	/// </summary>
	public const int MAX_STATUS_ICONS = 8;

	//Attack Value
	private float animateTime = 0.3f;
	[Header("Attack Value")]
	public LORNETIATextMeshProUGUI AttackVal;
	public UITweenController AttackValGainTween;
	public UITweenController AttackValMultiplyTween;
	public UITweenController AttackValHideTween;
	public UITweenController AttackValTransferTween;

	//RPS Indicator
	[Header("RPS Indicator")]
	public GameObject RPSIndicatorGroup;
	public Image[] RPSIndicatorImgs;
	public GameObject[] RPSBuffIndicators;
	public GameObject[] RPSNerfIndicators;

	public UnityEngine.Color RPSPositive;
	public UnityEngine.Color RPSNegative;

	public UITweenController RPSApplyTween;
	public UITweenController RPSShowTween;
	public UITweenController RPSHideTween;

	[Header("Tweens")]
	public UITweenController hideCharTween;
	public UITweenController showCharTween;
	public UITweenController hideCharAbilityPresTween;
	public UITweenController showCharAbilityPresTween;
	public UITweenController dimCharTween;
	public UITweenController undimCharTween;
	public UITweenController hideUITween;
	public UITweenController showUITween;
	public UITweenController setPositionFrontTween;
	public UITweenController setPositionBackTween;
	public UITweenController attackPortraitShow;
	public UITweenController attackPortraitHide;
	public UITweenController notReadyTipTween;
	public UITweener enemyUIAmbientTween;
	public UITweenController showRenderPortraitTween;
	public UITweenController hideRenderPortraitTween;
	/// <summary>
	/// Doubled in ShakeOnDamage, so the card shakes two units on x and y and never on z.
	/// </summary>
	private Vector3 mShakeAmount = new Vector3(1.0f, 1.0f, 0.0f);

	[Header("Misc")]
	public LORNETIATextMeshProUGUI abilNotReadyText;
	public Transform HitEffectSpawnPos;
	/// <summary>
	/// Created lazily in Populate, as a child of this card placed at the centre of the ability bar.
	/// </summary>
	public Transform abilityBarTarget  { get; private set; }

	public PlayerState mPlayer { get; private set; }
	
	/// <summary>
	/// Last portrait state applied. Starting at Unknown makes the first real state count as a
	/// change.
	/// </summary>
	private CharacterState state = CharacterState.Unknown;
	private float mTargetAbilityFill = 0.0f;
	/// <summary>
	/// Null means no show/hide tween has run yet, so PlayShowHideTween always honours the first
	/// request. Populate resets it when the player changes.
	/// </summary>
	private bool? isShown = null;

	/// <summary>
	/// Cache filled by onLoadPortraitSprite, so later switches to a state can reuse its sprite
	/// without loading again.
	/// </summary>
	private Dictionary<CharacterState, Sprite> portraitSprites = new Dictionary<CharacterState, Sprite>();

	private List<StatusEffectTileScript> statusEffectScripts = new List<StatusEffectTileScript>();

	private AttackState attackState = AttackState.none;
	private bool isAbilityReadyTweenShown = false;
	private bool isPassiveReady = false;

	private bool isRPSShowing;

	/// <summary>
	/// Running attack total shown in AttackVal. Zero means nothing is shown, and several methods
	/// return early on zero.
	/// </summary>
	private int targetDamage;
	private Coroutine mDamageCountUpCo;
	private bool isTransfered;

	/// <summary>
	/// Sign from GetRPSModifierSign: 1 lights the buff objects, -1 lights the nerf objects, and 0
	/// hides the indicator.
	/// </summary>
	private sbyte rpsBonusState;

	public float HealthBarLerpSpeed = 5.0f;
	public float DamageBarDelay = 2.0f;
	public float DamageBarSpeed = 0.7f;
	/// <summary>
	/// Health fraction from 0 to 1 that UpdateHealthUI eases healthBarFill toward.
	/// </summary>
	private float mTargetHealth = 1.0f;

	/// <summary>
	/// Returns false when no sprite is cached for the state, so the caller falls back to loading
	/// one.
	/// </summary>
	public bool SetCharacterPortrait(CharacterState _state)
	{
		if (portraitSprites.ContainsKey(_state))
		{
			charPortrait.sprite = portraitSprites[_state];
			return true;
		}
		return false;
	}

	public void SetRenderPortraitSize(float _size)
	{
		charRenderPortrait.rectTransform.SetWidth(_size);
		charRenderPortrait.rectTransform.SetHeight(_size);
	}

	public void UpdateStatusPortrait()
	{
		// Note: Intentionally do not care if the portraits are in use anymore since
		//       it should be safe to call this even if no longer needed.
		
		if (charPortrait == null)
		{
			// Early return if charPortrait is never used (like NPC UI).
			return;
		}
		
		// While an ability attack tween is active, the Attack portrait overrides the player's own
		// state. PlayAttackTween sets attackState, and the end of the hide tween clears it.
		CharacterState newState = attackState == AttackState.abilityAttack ? CharacterState.Attack : mPlayer.GetCharacterState();
		
		// Special case: dont update state in non low end devices, unless is dead change.
		if(!KFFLODManager.IsLowEndDevice() && newState != CharacterState.Dead)
		{
			return;
		}
		
		// The new state is stored before any load starts, so a pending load is not requested again
		// on every frame.
		if(newState != state)
		{
			state = newState;

			if( SetCharacterPortrait( newState ) )
				return;

			// The loader calls onLoadPortraitSprite with newState as its parameter, which caches
			// the sprite under that state.
			string texturePath = mPlayer.GetPortraitTexturePath( newState, true );

			LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(
				texturePath,
				charPortrait,
				null,
				onLoadPortraitSprite,
				false,
				true,
				newState,
				0.25f,
				true
				);
		}
	}

	/// <summary>
	/// On low-end devices, requests every CharacterState portrait up front so later switches hit
	/// portraitSprites instead of waiting for a load. Needs mPlayer to be set.
	/// </summary>
	private void PreloadPortraitSprites()
	{
		// pre-load the portraits so the images don't morph
		if (KFFLODManager.IsLowEndDevice() == false)
		{
			// No need to pre-load for higher end as we'll
			// just wait in RenderTexture then pull as needed instead.
			return;
		}

		// Enum.GetValues yields every member, Unknown included, and each one is requested unless
		// it is the current state.
		IEnumerable<CharacterState> states = Enum.GetValues(typeof(CharacterState)).Cast<CharacterState>();
		foreach (var newState in states)
		{
			// Do not re-load the state that is already shown.
			if (newState == state)
			{
				continue;
			}

			string texturePath = mPlayer.GetPortraitTexturePath(newState, true);

			LORNETIASingleton<LORNETIAResourceManager>.Instance.StartLoadResourceCoroutine(
				texturePath,
				typeof(Texture),
				WPAssetBundleDownloader.GetOnDemandLooseAssetBundleName(texturePath, true, true),
				onLoadPortraitSprite,
				newState,
				false,
				AssetBundleType.OnDemandLoose,
				true,
				true,
				false);
		}
	}

	/// <summary>
	/// Adapter for the loader callback shape. callbackParam must be a boxed CharacterState, or the
	/// cast throws.
	/// </summary>
	private void onLoadPortraitSprite(object loadedResource, object callbackParam)
	{
		onLoadPortraitSprite((CharacterState)callbackParam, loadedResource as Texture2D);
	}

	/// <summary>
	/// Adapter for the texture-to-image callback shape, with the same CharacterState parameter
	/// rule.
	/// </summary>
	private void onLoadPortraitSprite(string textureName, Texture loadedTexture, object callbackParam)
	{
		onLoadPortraitSprite((CharacterState)callbackParam, loadedTexture as Texture2D);
	}

	/// <summary>
	/// A null or non-Texture2D result caches nothing. Otherwise the sprite spans the whole texture
	/// with a centred pivot at 100 pixels per unit, replacing any earlier sprite for that state.
	/// </summary>
	private void onLoadPortraitSprite(CharacterState charState, Texture2D t2d)
	{
		if (t2d != null)
		{
			portraitSprites[charState] = Sprite.Create(
				t2d,
				new Rect(0, 0, t2d.width, t2d.height),
				new Vector2(0.5f, 0.5f),
				100,
				0,
				SpriteMeshType.FullRect
			);
		}
	}

	//------------------------------------------------------------------------------------------//
	
	public void Populate(PlayerState player)
	{
		// A different player invalidates the show/hide memory, so the next PlayShowHideTween
		// always plays.
		if (mPlayer != player)
		{
			isShown = null;
		}

		if (mPlayer != null)
		{
			// Unsubscribing before subscribing keeps exactly one handler even when the same player
			// is populated again.
			mPlayer.OnStatusEffectAddOrRemove -= PopulateStatusEffects;
		}
		
		player.OnStatusEffectAddOrRemove += PopulateStatusEffects;

		mPlayer = player;

		Color playerCharacterClassColor = mPlayer.Wrestler.GetClassColor();
		
		foreach (var i in classColorImages)
		{
			if (i != null)
			{
				i.color = playerCharacterClassColor;
			}
		}

		// The current portrait is set before preloading so that PreloadPortraitSprites skips the
		// state already shown.
		if (charPortrait != null)
		{
			UpdateStatusPortrait();
			PreloadPortraitSprites();
		}

		if (enemyUIAmbientTween != null)
		{
			// A random 0 to 1 second delay staggers the ambient tweens so enemy cards do not pulse
			// in unison.
			enemyUIAmbientTween.delay = UnityEngine.Random.Range(0.0f, 1.0f);
			enemyUIAmbientTween.ResetToZero();
		}

		if (charNameText != null)
		{
			charNameText.text = player.Wrestler.Form.Name;
		}
		
		// Non-animated, so both the bar and the HP text snap to the current values.
		PopulateHealth((int)mPlayer.HP, (int)mPlayer.MaxHP, false);
		
		// Position icons on different sides according to party slot.
		if (mPlayer.Type == PlayerType.Opponent)
		{
			PlayerState[] opponents = Singleton<WPGame>.Instance.Teams[(int)mPlayer.Type].players;
			// One opponent, or an odd index, uses the front tween. For example, index 1 goes
			// front, while index 0 or 2 goes back. A player not found gives -1, and -1 % 2 is -1,
			// so it goes back.
			bool isFirstOpponent = opponents.Length <= 1 || opponents.IndexOf(mPlayer) % 2 == 1;
			
			UITweenController setPositionTween = isFirstOpponent ? setPositionFrontTween : setPositionBackTween;
			if (setPositionTween != null)
			{
				setPositionTween.Play();
			}
		}

		// Only the first entry of AbilitySet drives the bar, the icons and the tap-to-use action.
		AbilityState MoveState = mPlayer.AbilitySet.Count > 0 ? mPlayer.AbilitySet[0] : null;
		
		// Update action bar.
		{
			var validBarItem = MoveState != null;
			
			// Without a move the icons keep whatever sprite they already had.
			foreach (var image in weaponIcon)
			{
				if (image != null)
				{
					if (validBarItem)
					{
						image.sprite = LORNETIAResourceManager.Instance.LoadResource<Sprite>(MoveState.Item.Form.MoveCardIconTexture);
					}
				}
			}

			if (hideAbilityFillObj != null)
			{
				hideAbilityFillObj.gameObject.SetActive(validBarItem);
			}
			
			if (abilityBarFill != null)
			{
				abilityBarFill.gameObject.SetActive(validBarItem);

				if (validBarItem)
				{
					abilityBarFill.color = BattleHudVFXController.Instance.GetGemColor(MoveState.Item.Form.CType);
				}

				// Create aiming target if does not exist.
				if (validBarItem && abilityBarTarget == null)
				{
					var targetGo = new GameObject("AbilityBarTarget");
					targetGo.layer = this.gameObject.layer;
					targetGo.transform.parent = this.transform;
					var barRectTransform = this.abilityBarFill.rectTransform;
					// Positioned once, at creation. Later Populate calls leave it where it is.
					targetGo.transform.position = barRectTransform.TransformPoint(barRectTransform.rect.center);
					abilityBarTarget = targetGo.transform;
				}
			}
			
			if (abilityBarFillBG != null)
			{
				abilityBarFillBG.gameObject.SetActive(validBarItem);

				if (validBarItem)
				{
					// The background is the gem colour blended halfway to black.
					abilityBarFillBG.color = Color.Lerp(BattleHudVFXController.Instance.GetGemColor(MoveState.Item.Form.CType), Color.black, 0.5f);
				}
			}

			// "Match <GemIcon> to charge this ability" tip
			if (abilNotReadyText != null && validBarItem)
			{
				// Replaces <val1> with a TextMeshPro sprite tag naming the gem icon for the move's
				// type.
				string gemCostMatch = LORNETIALocalization.Get("!!BATTLE_MATCH_GEMS_CHARGE", "Match <val1> to charge this ability");
				gemCostMatch = gemCostMatch
					.Replace ("<val1>", "<sprite=\"" + SharedSpritesHolder.Instance.GetGemTMPSpriteName (MoveState.Item.Form.CType) + "\" index=0>");
				abilNotReadyText.text = gemCostMatch;
			}

			// Show passive timer.
			bool hasActivePassives = mPlayer.PassiveAbilitySet.Count > 0
				&& mPlayer.PassiveAbilitySet.Exists(passive => passive.Item.CoolDown > 0 && passive.Item.isPassiveDuringTurn());
			if (passiveTimerObj != null)
			{
				passiveTimerObj.SetActive(hasActivePassives);
			}

			// These calls depend on the visibility set above. PopulateActiveAbilities needs
			// abilityBarFill active, and PopulatePassiveAbilities needs passiveTimerObj active.
			PopulateActiveAbilities(animate: false);
			PopulatePassiveAbilities();
			PopulateStatusEffects(animate: false);
			UpdateEliminationDisplay();
			
			var button = GetComponent<LORNETIAButton>();
			if(button != null)
			{
				button.allowDoubleTap = false;
			}
			
			// Gives this card its own material copies, so the _FillRatio and _FillColor writes in
			// SetFillValueOnPortrait do not change other cards sharing the asset.
			InitPortraitMaterials();
		}
	}

	/// <summary>
	/// The event handler ignores changes while the card is disabled, so enabling it catches up with
	/// animation.
	/// </summary>
	public void OnEnable()
	{
		if (mPlayer != null)
		{
			PopulateStatusEffects(true);
		}
	}
	
	public void UpdateCharacterPortrait()
	{
	}

	public void InitPortraitMaterials()
	{
		if (charPortrait != null)
		{
			charPortrait.material = UnityEngine.Object.Instantiate(charPortrait.material);
		}
		if (charRenderPortrait != null)
		{
			charRenderPortrait.material = UnityEngine.Object.Instantiate(charRenderPortrait.material);
		}
	}

	//------------------------------------------------------------------------------------------//

	public void PopulateHealth(int currentHP, int maxHP, bool playDamageAnimation)
	{
		// An eliminated player always shows an empty bar and the KO text, whatever HP is passed.
		if(mPlayer.Eliminated)
		{
			currentHP = 0;
		}

		// For example, 30 HP of 120 gives a fill of 0.25.
		float fillAmt = (float)currentHP / (float)maxHP;
		mTargetHealth = fillAmt;

		// With animation only the target changes. UpdateHealthUI then eases the bar and the text
		// over the following frames.
		if (playDamageAnimation == false)
		{
			if (healthBarFill != null)
				healthBarFill.fillAmount = mTargetHealth;

			UpdateCharacterHP(currentHP);
			UpdateStatusPortrait();
			
		}
	}

	public void PopulateActiveAbilities(bool animate = true)
	{
		AbilityState MoveState = mPlayer.AbilitySet.Count > 0 ? mPlayer.AbilitySet[0] : null;

		if (MoveState != null)
		{ 
			if (abilityBarFill != null && abilityBarFill.gameObject.activeSelf)
			{
				// CostFilled is truncated first. For example, 2.7 filled of a maximum of 4 gives
				// 2/4 = 0.5.
				mTargetAbilityFill = (float)(int)MoveState.CostFilled / (float)MoveState.GetMaxFillAmount();

				// When animated, UpdateAbilityFill ticks the bar toward mTargetAbilityFill on
				// later frames.
				if (animate == false)
				{
					abilityBarFill.fillAmount = mTargetAbilityFill;
				}
			}
		}
	}

	/// <summary>
	/// Per-frame easing of the ability bar. It pauses while the use tween plays, and freezes
	/// opponent bars while an ability is in use.
	/// </summary>
	public void UpdateAbilityFill()
	{
		if (abilityBarFill == null || abilityBarFill.gameObject.activeSelf == false
		    || this.abilityUseTween.AnyTweenPlaying())
			return;

		if ( (Singleton<WPGame>.Instance.usingAbility && mPlayer.Type == PlayerType.Opponent)
			|| (isAbilityReadyTweenShown == (mTargetAbilityFill >= 1.0f) && Mathf.Abs(abilityBarFill.fillAmount - mTargetAbilityFill) < Mathf.Epsilon))
		{
			return;
		}

		float currentValue = abilityBarFill.fillAmount;
		float lerpAmt = BattleHUDControllerATL.Instance.FillBarTickSpeed;

		if (currentValue > mTargetAbilityFill)
		{
			// Draining runs three times faster than filling, so the bar empties quickly after use.
			lerpAmt *= 3;
		}

		currentValue = UnityExtensions.TickTowards(currentValue, mTargetAbilityFill, lerpAmt);

		// Reaching full plays the ready tween once. Dropping below full plays the unready tween,
		// snapped to its end state.
		if (currentValue >= 1.0f)
		{
			if ( isAbilityReadyTweenShown == false)
			{
				abilityReadyTween.Play();
				isAbilityReadyTweenShown = true;
			}
		}
		else if (isAbilityReadyTweenShown == true)
		{
			abilityUnreadyTween.Play();
			abilityUnreadyTween.ForceEnd();
			isAbilityReadyTweenShown = false;
		}

		abilityBarFill.fillAmount = currentValue;
	}

	public void ResetPassiveDisplay()
	{
		if( passiveUnreadyTween != null )
			passiveUnreadyTween.ForceEnd();
	}

	/// <summary>
	/// Shows the countdown of the soonest passive. It relies on Populate activating passiveTimerObj
	/// only when a qualifying passive exists, since passives[0] needs at least one entry.
	/// </summary>
	public void PopulatePassiveAbilities(bool showTickTween = false)
	{
		if (passiveTimerObj != null && passiveTimerObj.activeSelf)
		{
			List<AbilityState> passives = mPlayer.PassiveAbilitySet.FindAll(ability => ability.Item.isPassiveDuringTurn());
			// Lower cooldown, higher battle phase.
			passives.Sort((a, b) =>
			{
				float cdDiff = a.CurrentCooldown - b.CurrentCooldown;

				// Check if passives have the same cooldown (compare with small epsilon)
				int comp = !(Mathf.Abs(cdDiff) < Mathf.Epsilon) ? (cdDiff > 0f ? 1 : -1) : 0;

				if (comp == 0)
				{
					// Passives have the same cooldown, sort by battle phase.
					var phaseA = ((PassiveAbilityData)a.Item.Form).BattlePhase;
					var phaseB = ((PassiveAbilityData)b.Item.Form).BattlePhase;
					comp = phaseA.CompareTo(phaseB);
				}
				return comp;
			});
			var currPassive = passives[0];
			// Rounds to the nearest turn. For example, a cooldown of 1.4 shows 1 and counts as
			// ready.
			int turnNumber = Mathf.RoundToInt(currPassive.CurrentCooldown);
			passiveTimerText.text = turnNumber.ToString();

			if(showTickTween && passiveTickTween != null)
			{
				passiveTickTween.Play();
			}

			if (turnNumber <= 1)
			{
				// isPassiveReady makes the icon load and the ready tween happen once per ready
				// phase, not every refresh.
				if (isPassiveReady == false && passiveReadyTween != null)
				{
					if(passiveAbilIcon != null && !string.IsNullOrEmpty(currPassive.Item.Form.MoveCardIconTexture))
					{
						passiveAbilIcon.sprite = LORNETIAResourceManager.Instance.LoadResource<Sprite>(currPassive.Item.Form.MoveCardIconTexture);
					}

					passiveReadyTween.Play();
					isPassiveReady = true;
				}
			}
			else if(isPassiveReady)
			{
				if(passiveUnreadyTween != null)
				{
					passiveUnreadyTween.Play();
				}
				isPassiveReady = false;
			}

			// Only show icon at 1 or less
			if( passiveAbilIcon != null )
			{
				// The number shows above 1 and the icon shows at 1 or less. Both are toggled only
				// when passiveAbilIcon is assigned.
				passiveTimerText.gameObject.SetActive( turnNumber > 1 );
				passiveAbilIcon.gameObject.SetActive( turnNumber <= 1 );
			}
		}
	}

	public void ShowUsingPassiveAbilityEffect()
	{
		if(passiveTriggerTween != null)
		{
			passiveTriggerTween.Play();
			// Clearing the flag lets the ready tween play again the next time the countdown
			// reaches 1.
			isPassiveReady = false;
		}
	}

	/// <summary>
	/// Handler for the player's status-effect event. It ignores the argument and reads mPlayer.
	/// </summary>
	public void PopulateStatusEffects(PlayerState player)
	{
		if (!isActiveAndEnabled)
			return;

		PopulateStatusEffects(true);
	}

	/// <summary>
	/// Reconciles tiles with the player's current effects. Each effect reuses its existing tile or
	/// instantiates a new one, the ninth-plus slot becomes a counter, and leftover tiles are
	/// removed.
	/// </summary>
	public void PopulateStatusEffects(bool animate)
	{
		var newStatusEffects = mPlayer.GetStatusEffects();

		// Each tile counts as one, except the counter tile, which counts its overage. For example,
		// with 3 tiles and 5 effects newCount is 2, so newly created tiles animate in. Reused
		// tiles never animate.
		var overageCount = statusEffectScripts.Sum(ses => Mathf.Max(1, ses.overageCount));
		var newCount = newStatusEffects.Count - overageCount;
		var index = 0;

		var displayed = new List<StatusEffectTileScript>();

		foreach (var status in newStatusEffects)
		{
			var isNew = animate && newCount > 0;
			// True only in the last slot, index 7, when there are more than 8 effects.
			var isPlusX = index == MAX_STATUS_ICONS - 1 && newStatusEffects.Count > MAX_STATUS_ICONS;

			// An effect tile is matched by its effect. The counter tile is matched as the one
			// whose statusEffect is null.
			var statusTile = statusEffectScripts.Find(ses =>
				(!isPlusX && ses.statusEffect == status) ||
				(isPlusX && ses.statusEffect == null)
			);

			if (statusTile == null)
			{
				var go = statusEffectGrid.InstantiateAsChild(statusEffectPrefab);

				statusTile = go.GetComponent<StatusEffectTileScript>();
				statusEffectScripts.Add(statusTile);
			}
			else
			{
				isNew = false;
			}

			displayed.Add(statusTile);

			index++;

			if (isPlusX)
			{
				// For example, 11 effects give 7 effect tiles plus a counter of 11 - 8 + 1 = 4,
				// which covers the remaining effects.
				statusTile.Populate(newStatusEffects.Count - MAX_STATUS_ICONS + 1, isNew);
				statusTile.transform.SetAsLastSibling();
				break;
			}

			statusTile.Populate(status, isNew);
		}

		// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
		index = statusEffectScripts.Count - 1;

		for (; index >= 0; index--)
		{
			// If scripts weren't populated this time, either remove them or play a vanish animation
			var script = statusEffectScripts[index];

			if (displayed.Contains(script))
			{
				continue;
			}

			// A removed effect gets a vanish tween when animating, and its object is left for the
			// tile to handle. Otherwise the object is destroyed at once. Either way the tile
			// leaves the list.
			if (animate && script.statusEffect != null && !newStatusEffects.Contains(script.statusEffect))
			{
				script.PlayVisibilityTween(false);
			}
			else
			{
				Destroy(script.gameObject);
			}

			statusEffectScripts.RemoveAt(index);
		}
	}

	//------------------------------------------------------------------------------------------//

	public void LORNETIAUpdate()
	{
		if (mPlayer == null)
			return;

		UpdateHealthUI();
		UpdateStatusPortrait();
		UpdateAbilityFill();
		UpdateRPSTargeting();
	}

	/// <summary>
	/// Eases the bar by a factor of guiDelta × HealthBarLerpSpeed each frame, so it slows as it
	/// nears the target.
	/// </summary>
	private void UpdateHealthUI()
	{
		if ( this.healthBarFill == null ||
				this.healthBarFill.gameObject.activeSelf == false ||
				Mathf.Abs( this.healthBarFill.fillAmount - mTargetHealth ) < Mathf.Epsilon )
		{
			return;
		}

		// Lerp the healthbar.
		float curAmt = this.healthBarFill.fillAmount;
		float targetAmt = mTargetHealth;
		float lerpAmt = PZGame.guiDelta * HealthBarLerpSpeed;
		var updatedAmt = Mathf.Lerp( curAmt, targetAmt, lerpAmt );
		
		healthBarFill.fillAmount = updatedAmt;
		
		// Update HP text to be proportional to current bar fill.
		int fakeHP = (int)mPlayer.HP;
		// While the bar is still easing, the text follows it. For example, MaxHP 200 at a fill of
		// 0.42 shows 84. A factor of 1 or more shows the real HP.
		if(lerpAmt < 1.0f)
		{
			var proportionalHP = (int)mPlayer.MaxHP * updatedAmt;
			fakeHP = Mathf.RoundToInt( proportionalHP );
		}
		UpdateCharacterHP(fakeHP);
		UpdateStatusPortrait();
	}

	/// <summary>
	/// Zero or negative HP shows the localised KO text instead of a number.
	/// </summary>
	private void UpdateCharacterHP(int _hp)
	{
		if (_hp <= 0)
		{
			healthAmtText.text = LORNETIALocalization.Get("!!CHARACTER_UI_KO");
		} else
		{
			healthAmtText.text = _hp.ToString();
		}
	}

	/// <summary>
	/// Opponent cards show or hide with elimination. The user's card empties its ability target and
	/// plays hideUITween once eliminated.
	/// </summary>
	public void UpdateEliminationDisplay()
	{
		if (mPlayer.Type == PlayerType.Opponent)
		{
			// An inactive card jumps straight to the end of the tween instead of animating.
			PlayShowHideTween(!mPlayer.Eliminated, this.gameObject.activeInHierarchy);
		}
		else  // player
		{
			if(mPlayer.Eliminated)
			{
				mTargetAbilityFill = 0;

				// for player 1, use a different tween when they lose all HP
				if(hideUITween != null)
				{
					hideUITween.Play();
				}
			}
		}
	}

	public void PlayShowHideTween(bool show, bool animate = true)
	{
		// Repeated requests for the current visibility are ignored. Without animation, End jumps
		// to the final pose.
		if (isShown.HasValue && show == isShown)
		{
			return;
		}

		isShown = show;

		UITweenController tween = show ? showCharTween : hideCharTween;

		if (tween != null)
		{
			tween.Play();

			if(!animate)
			{
				tween.End();
			}
		}
	}

	public void PlayAbilPresShowHideTween(bool show, EventDelegate.Callback callback = null)
	{
		UITweenController tween = show ? showCharAbilityPresTween : hideCharAbilityPresTween;

		if (tween != null)
		{
			if (callback == null)
			{
				tween.Play();
			} 
			else
			{
				tween.PlayWithCallback(callback, true);
			}
		}
	}

	/// <summary>
	/// attackState feeds UpdateStatusPortrait. With autoHide, the hide tween chains after the show
	/// tween and clears attackState when it finishes.
	/// </summary>
	public void PlayAttackTween(bool autoHide, bool isAbilityAttack)
	{
		attackState = isAbilityAttack ? AttackState.abilityAttack : AttackState.gemAttack;

		if (autoHide)
		{
			attackPortraitShow.PlayWithCallback(HideAttackTween, true);
		}
		else
		{
			attackPortraitShow.Play();
		}
	}

	public void HideAttackTween()
	{
		attackPortraitHide.PlayWithCallback(HideAttackTweenDone, true);
	}

	private void HideAttackTweenDone()
	{
		attackState = AttackState.none;
	}

	public void PlayDimTween(bool start)
	{
		UITweenController tween = start ? dimCharTween : undimCharTween;

		if(tween != null)
		{
			tween.Play();
		}
	}

	/// <summary>
	/// Acts only on the user's turn for a living character. If the info panel is already open, a
	/// tap updates it as a hold would.
	/// </summary>
	public void OnTapPortrait()
	{
		if(Singleton<WPGame>.Instance.GetCurrentGameState() != GameState.P1Turn || mPlayer.Eliminated)
		{
			return;
		}

		if (!BattleHUDControllerATL.Instance.IsShowingCharacterInfo())
		{
			if (mPlayer.Type == PlayerType.User)
			{
				UseAbility();
			}
			else
			{
				switch (Singleton<WPGame>.Instance.CanTargetCharacter(mPlayer))
				{
					case WPGame.TargetAttemptResponse.allowed:
						BattleHUDControllerATL.Instance.HideBattleMessage();
						Singleton<WPGame>.Instance.SetTeamTarget(PlayerType.User, mPlayer);
						break;
					case WPGame.TargetAttemptResponse.must_target_taunt:
						BattleHUDControllerATL.Instance.ShowBattleMessage(LORNETIALocalization.Get("!!BATTLEMESSAGE_MUST_TARGET_TAUNT"));
						break;
					case WPGame.TargetAttemptResponse.cannot_target_stealth:
						BattleHUDControllerATL.Instance.ShowBattleMessage(LORNETIALocalization.Get("!!BATTLEMESSAGE_CANNOT_TARGET_STEALTH"));
						break;
				}
			}
		}
		else
		{
			OnHoldPortrait();
		}
	}

	/// <summary>
	/// Blocked while a tutorial exists and its FTUE is unfinished.
	/// </summary>
	public void OnHoldPortrait()
	{
		if (Singleton<TutorialController>.HasInstance && Singleton<TutorialController>.Instance.IsFTUEComplete() == false)
			return;

		ShowCharacterInfo(false);
	}

	private void ShowCharacterInfo(bool fromStatusEffect)
	{
		if (Singleton<WPGame>.Instance.GetCurrentGameState() != GameState.P1Turn)
		{
			return;	
		}
		
		BattleHUDControllerATL.Instance.ShowCharacterInfo(mPlayer, fromStatusEffect);
	}

	public void OnDoubleTapPortrait()
	{
	}

	public void OnTapStatus()
	{
		OnTapPortrait();
	}

	public void OnHoldStatus()
	{
		ShowCharacterInfo(true);
	}

	/// <summary>
	/// Checks run in order: no move, then stunned, then ability-blocked, each with its own message.
	/// An ability that is not ready shows the tip tween unless it is already playing.
	/// </summary>
	void UseAbility()
	{
		AbilityState MoveState = mPlayer.AbilitySet.Count > 0 ? mPlayer.AbilitySet[0] : null;
		if (MoveState == null) // player does not have a move. do nothing.
		{
			return;
		}
		
		if (mPlayer.ShouldSkipTurn())
		{
			BattleHUDControllerATL.Instance.ShowBattleMessage(LORNETIALocalization.Get("!!BATTLEMESSAGE_CANNOT_USE_ABILITY_STUNNED"));
			return;
		}
		
		if (mPlayer.HasRecurringEffect(RecurringEffectInfo.Types.AbilityBlock))
		{
			BattleHUDControllerATL.Instance.ShowBattleMessage(LORNETIALocalization.Get("!!BATTLEMESSAGE_CANNOT_USE_ABILITY_ABILITYBLOCK"));
			return;
		}
		
		BattleHUDControllerATL.Instance.HideBattleMessage();

		if ( MoveState.CanBeUsed() && MoveState.OwnerPlayer.IsAbilityEligible(MoveState))
		{
			WPAnalyticsManager.Instance.AddBattlePlayerMovesUsed();
			TriggerAbilityUseEffect( MoveState );
		}
		else if (notReadyTipTween != null && !notReadyTipTween.AnyTweenPlaying())
		{
			notReadyTipTween.Play();
		}
	}

	public void TriggerAbilityUseEffect( AbilityState ability )
	{
		// Leaving P1Turn makes OnTapPortrait ignore further taps during the sequence.
		Singleton<WPGame>.Instance.SetGameState(GameState.Idle, true);
		// A zero target lets UpdateAbilityFill drain the bar once the use tween stops playing.
		mTargetAbilityFill = 0.0f;

		this.abilityUseTween.Play();

		BattleHUDControllerATL.Instance.TriggerAbilitySequence( ability, true );

		UpdateStatusPortrait();
	}

	public void ShakeOnDamage()
	{
		iTween.ShakePosition(this.gameObject, this.mShakeAmount * 2.0f, 0.5f);
	}

	//Attack Value

	public void ATLDamageCountUpOnPortrait_WithNewTotal( int _damage, GemType _gemType = GemType.None, bool _isMultiply = false )
	{
		// Converts a new absolute total into a delta. For example, with 120 showing and a new
		// total of 200, this adds 80.
		_damage -= this.targetDamage;
		ATLDamageCountUpOnPortrait(_damage, _gemType, _isMultiply);
	}

	public void ATLDamageCountUpOnPortrait( int _damage, GemType _gemType = GemType.None, bool _isMultiply = false )
	{
		// A new gain cancels any earlier transfer. A zero delta, or a missing tween, leaves
		// targetDamage unchanged.
		this.isTransfered = false;
		if (_damage == 0) return;

		if (mDamageCountUpCo != null)	StopCoroutine(mDamageCountUpCo);

		if (AttackVal != null)
			AttackVal.text = this.targetDamage.ToString();

		UITweenController tween = _isMultiply ? AttackValMultiplyTween : AttackValGainTween;
		if (tween == null) return;
		tween.Play();
		// targetDamage grows only inside the coroutine, so it advances only while the card is
		// active in the hierarchy.
		if (gameObject.activeInHierarchy)
		{
			mDamageCountUpCo = StartCoroutine(ATLDamageCountUpOnPortraitCo(_damage, false));
		}
	}
	
	/// <summary>
	/// targetDamage is raised on the coroutine's first step, which runs inside StartCoroutine. When
	/// animated, the text counts up over animateTime.
	/// </summary>
	private IEnumerator ATLDamageCountUpOnPortraitCo( int _damage, bool _animate = true)
	{
		int start = this.targetDamage;

		targetDamage += _damage;

		if (_animate == true)
		{
			//lerp the score Text animation
			float elapsed = 0.0f;
			int tempDamageAccumulated = start;
			while (tempDamageAccumulated < this.targetDamage)
			{
				// For example, from 100 to 200 at 0.15 of 0.3 seconds the text shows 150.
				tempDamageAccumulated = (int)Mathf.Lerp(start, this.targetDamage, elapsed / animateTime);
				if (tempDamageAccumulated >= this.targetDamage)
					tempDamageAccumulated = targetDamage;

				AttackVal.text = tempDamageAccumulated.ToString();
				elapsed += Time.deltaTime;
				yield return null;
			}
		}
		
		AttackVal.text = targetDamage.ToString();
		yield return null;
	}

	/// <summary>
	/// Flashes the fill image in the class colour and runs the portrait fill drain.
	/// </summary>
	public void PlayAbilityFillTween()
	{
		UnityEngine.Color classColor = mPlayer.Wrestler.GetClassColor();

		if (abilityFillTweenImage != null)
		{
			abilityFillTweenImage.color = classColor;
		}

		if (abilityFillTween != null)
		{
			abilityFillTween.Play();
		}

		StartCoroutine(AnimateFillOnPortraitCo());
	}

	/// <summary>
	/// Clears the total and the text at once, with no tween.
	/// </summary>
	public void ATLClearDamageCountOnPortrait()
	{
		if (this.targetDamage == 0)
			return;
		
		this.targetDamage = 0;
	
		AttackVal.text = "";
	}
		
	/// <summary>
	/// Zeroes the total and plays the hide tween, unless the value was already handed off by
	/// TransferAttackValue.
	/// </summary>
	public void DelayHideAttackValue()
	{
		if (this.targetDamage == 0)
			return;

		this.targetDamage = 0;
		
		if (this.AttackValHideTween != null && !isTransfered)
		{
			AttackValHideTween.ResetToBeginning();
			AttackValHideTween.Play();
		}
	}

	/// <summary>
	/// The total stays, and isTransfered is set only when the transfer tween exists.
	/// </summary>
	public void TransferAttackValue()
	{
		if (this.targetDamage == 0)
			return;

		if (this.AttackValTransferTween != null)
		{
			isTransfered = true;
			AttackValTransferTween.ResetToBeginning();
			AttackValTransferTween.Play();
		}
	}
	
	public bool IsShowingAttackValue()
	{
		return this.targetDamage > 0 && !isTransfered;
	}

	public void PlayAbilityUseAction()
	{
		StartCoroutine(AnimateFillOnPortraitCo());
	}
	
	/// <summary>
	/// The fill ratio falls from 1 to 0 over 0.5 seconds. For example, at 0.125 seconds it is 0.75,
	/// and it ends exactly at 0.
	/// </summary>
	private IEnumerator AnimateFillOnPortraitCo()
	{
		float duration = 0.5f;
		float elapsed = 0.0f;
		
		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			if (elapsed >= duration)
				elapsed = duration;
			
			float val = Mathf.Lerp(0.0f, 1.0f, Mathf.Abs(elapsed - duration) / duration);

			SetFillValueOnPortrait(val);
			yield return null;
		}
	}
	
	public void SetFillValueOnPortrait( float _val )
	{
		if (charRenderPortrait == null || charPortrait == null)
			return;

		// Writes to the render-texture material or the image material, whichever the HUD is using.
		// Each property is set only if the shader declares it.
		Material portraitMaterial = BattleHUDControllerATL.Instance.useRenderTextureAlways
			? charRenderPortrait.material
			: charPortrait.material;

		if (portraitMaterial.HasProperty("_FillColor"))
		{
			portraitMaterial.SetColor("_FillColor", mPlayer.Wrestler.GetClassColor());
		}

		if (portraitMaterial.HasProperty("_FillRatio"))
		{
			portraitMaterial.SetFloat("_FillRatio", _val);
		}
	}

	enum AttackState { none, gemAttack, abilityAttack}

	//--------------------------------------------------//

	public void UpdateRPSArrowIndicator()
	{
		if (mPlayer == null || mPlayer.Eliminated)
			return;

		var target = Singleton<WPGame>.Instance.GetCurrentTarget(mPlayer);
		rpsBonusState = DataManagerCore<RPSDataManager, RPSData>.Instance.GetRPSModifierSign(mPlayer.Wrestler.Form, target.Wrestler.Form);


		foreach (var gObj in RPSBuffIndicators)
		{
			if (gObj != null)
				gObj.SetActive(rpsBonusState == 1);
		}

		foreach (var gObj in RPSNerfIndicators)
		{
			if (gObj != null)
				gObj.SetActive(rpsBonusState == -1);
		}
		
		if (rpsBonusState != 0)
		{
			isRPSShowing = false;
		}
		
		return;
	}

	/// <summary>
	/// Only the user's living card shows the indicator, and only during P1Turn, P1InvalidMove or a
	/// puzzle invalid-move state.
	/// </summary>
	private void UpdateRPSTargeting()
	{
		if (mPlayer == null
			|| mPlayer.Eliminated
			|| !Singleton<WPGame>.HasInstance
			|| !PZGame.HasInstance
			|| mPlayer.Type != PlayerType.User)
		{
			return;
		}

		bool validState;
		var currentState = Singleton<WPGame>.Instance.GetCurrentGameState();

		switch (currentState)
		{
			case GameState.P1Turn:
			case GameState.P1InvalidMove:
				validState = true;
				break;
			default:
				validState = PZGame.Instance.IsPuzzleStateInvalidMove();
				break;
		}

		bool canShowRPSIndicator = validState && rpsBonusState != 0;
		// Tweens play only when the wanted visibility changes.
		if (canShowRPSIndicator == isRPSShowing)
		{
			return;
		}

		// The apply tween replaces hide when the indicator was showing, a bonus exists, the valid
		// state just ended and the player can act.
		bool allowRPSApplyTween = isRPSShowing
		                          && rpsBonusState != 0
		                          && !validState
		                          && !Singleton<WPGame>.Instance.usingAbility
		                          && mPlayer.CanTakeActiveTurn()
		                          && !mPlayer.ShouldSkipTurn();
		// During SwapBlocks it waits without updating isRPSShowing, so the change is re-evaluated
		// next frame.
		if (allowRPSApplyTween && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.SwapBlocks)
		{
			return;
		}

		UITweenController tween = canShowRPSIndicator ? RPSShowTween : (allowRPSApplyTween ? RPSApplyTween : RPSHideTween);
		if (tween != null)
		{
			tween.Play();
		}
		else if (RPSIndicatorGroup != null)
		{
			// Without a tween, the group is simply toggled on or off.
			RPSIndicatorGroup.gameObject.SetActive(canShowRPSIndicator);
		}

		isRPSShowing = canShowRPSIndicator;
	}

	//--------------------------------------------------//
}
