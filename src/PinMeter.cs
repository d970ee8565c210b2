/*
 * Drives the battle pin meter. It shows a row of notches between two players, a scrollbar handle
 * that eases toward a target position, fill and glow images sized from that position, and lock,
 * danger and domination effects. Init builds the notches from the game's notch count and centers
 * the handle. IncrementNotchIndex passes a new target index to SetCurrentNotchIndex unless a
 * player is in submission, the battle is in its passive phase or the meter is frozen. FixedUpdate
 * eases currentScrollbarValue toward destScrollbarValue. Update keeps the fills in step and
 * rebuilds the notches when the game's count changes. Freezing comes from a turn counter that
 * ProcessPinMeterFreeze counts down, and from an ability flag that it clears.
 */
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PinMeter : MonoBehaviour
{
	public Scrollbar scrollbar;

	public PinMeterNotch pinMeterNotchPrefab;

	public Transform pinNotchesParent;

	public GameObject pinnedLightP1;

	public GameObject pinnedLightP2;

	public GameObject pinnedFXP1;

	public GameObject pinnedFXP2;

	public GameObject[] handleGlowsP1;

	public GameObject[] handleGlowsP2;

	public Image p1Glowfx;

	public Image p2Glowfx;

	public Image p1Fill;

	public Image p2Fill;

	public AudioClip pinMeterSound;

	/// <summary>
	/// SetupNotches gives this color to inner notches and notchColor_Pinned to the two end notches.
	/// </summary>
	public UnityEngine.Color notchColor_Normal = new UnityEngine.Color(0.17254902f, 0.7882353f, 0.2784314f);

	public UnityEngine.Color notchColor_Pinned = new UnityEngine.Color(0.64705884f, 0.07450981f, 0.019607844f);

	public float p1FillOffset = 0.05f;

	public float glowFXMinWidth = 2f;

	public float glowFXMaxWidth = 1200f;

	[Header("DOMINATION! Sequence")]
	public TMPro.LORNETIATextMeshProUGUI breakoutDamageText;

	public UITweenController showDominationPlayer;

	public UITweenController hideDominationPlayer;

	public UITweenController showDominationOpp;

	public UITweenController hideDominationOpp;

	public UITweenController dangerState_1_Tween;

	public UITweenController dangerState_2_Tween;

	public UITweenController dangerState_3_Tween;

	public UITweenController pulseTargetDomNumberTween;

	/// <summary>
	/// Records which side's domination tween was shown, so hideDominationTween plays the matching
	/// hide tween.
	/// </summary>
	private MisaFen.PlayerType pinnedPlayerShownTween;

	[Header("Pin Meter Lock FX")]
	public GameObject hudCanvas;

	public GameObject unlockFXPrefab;

	public TMPro.LORNETIATextMeshProUGUI lockedTurnsText;

	public Transform[] lockChainsTransforms;

	public Transform[] lockChainsTargets;

	public UITweenController lockMeterTween;

	public UITweenController unlockMeterTween;

	/// <summary>
	/// Handle position in 0..1 as currently displayed, eased toward destScrollbarValue in
	/// FixedUpdate.
	/// </summary>
	private float currentScrollbarValue;

	/// <summary>
	/// Target handle position, derived from currentNotchIndex by MoveToCurrentNotchIndex.
	/// </summary>
	private float destScrollbarValue;

	private int currentMatchCount;

	private List<PinMeterNotch> notches = new List<PinMeterNotch>();

	/// <summary>
	/// Starts at -1, which GetScrollbarValue treats as out of range and maps to the midpoint 0.5.
	/// </summary>
	private int currentNotchIndex = -1;

	/// <summary>
	/// Remaining locked turns; AddFreezeCounter keeps it at zero or above.
	/// </summary>
	private int freezeCounter;

	private bool frozenForAbilityUsage;

	/// <summary>
	/// Notch count from the last SetupNotches call; zero means no build has happened yet, and
	/// Update then skips the resync.
	/// </summary>
	private int notchCount;

	private static PinMeter the_instance;

	/// <summary>
	/// Finds the scene's PinMeter on first access and caches it; while none exists, every access
	/// searches again and returns null.
	/// </summary>
	public static PinMeter Instance
	{
		get
		{
			if (PinMeter.the_instance == null)
			{
				PinMeter.the_instance = UnityEngine.Object.FindObjectOfType(
					typeof(PinMeter)) as PinMeter;
			}
			return PinMeter.the_instance;
		}
	}

	/// <summary>
	/// Resets the match count, activates the object, builds the notches from the game's count and
	/// snaps the handle to the middle without animation.
	/// </summary>
	public void Init()
	{
		this.currentMatchCount = 0;
		base.gameObject.SetActive(true);
		this.SetupNotches(Singleton<WPGame>.Instance.GetNotchCount());
		this.Center(false);
	}

	public void Center(bool animate = true)
	{
		// The middle is found by flooring, so 7 notches give index 3 and 6 notches also give index
		// 3.
		this.SetCurrentNotchIndex(Mathf.FloorToInt((float)this.notches.Count * 0.5f), animate);
		this.MoveToCurrentNotchIndex(animate);
	}

	public void SetCurrentNotchIndex(int idx, bool animate = true)
	{
	}

	public void IncrementNotchIndex(int notchCount, bool animate = true, bool disableBoost = false)
	{
		WPGame wPGame = Singleton<WPGame>.Instance;
		// The meter does not move while either player is in submission, during the passive battle
		// phase, or while frozen.
		if (wPGame.Players[0].inSubmission || wPGame.Players[1].inSubmission)
		{
			return;
		}
		if (wPGame.isInPassiveBattlePhase())
		{
			return;
		}
		if (this.IsFrozen())
		{
			return;
		}
		bool currentTeam = wPGame.CurrentTeam == MisaFen.PlayerType.Opponent;
		int currentNotchIndex = notchCount;
		// The target is the current index plus the count; a negative count points toward index 0,
		// which IsPlayerPinned treats as player 0 pinned.
		this.SetCurrentNotchIndex(this.currentNotchIndex + currentNotchIndex, animate);
		if (animate)
		{
			// Stopping the coroutine by name before starting it keeps only one move pending, so a
			// newer increment replaces one that is still waiting.
			base.StopCoroutine("MoveToCurrentNotchIndexCoroutine");
			base.StartCoroutine("MoveToCurrentNotchIndexCoroutine");
			return;
		}
		this.MoveToCurrentNotchIndex(false);
	}

	private IEnumerator MoveToCurrentNotchIndexCoroutine()
	{
		// Ends without moving when the match is over or the health countdown is running.
		if (Singleton<WPGame>.Instance.isMatchOver || 
			Singleton<WPGame>.Instance.isInHealthCountdown)
		{
			yield break;
		}
		// Waits one frame at a time while any inner notch (the two end notches are skipped) still
		// shows a match count, so the handle moves only after those displays finish.
		while (true)
		{
			bool shown = false;
			for (int i = 1; i < this.notches.Count - 1; i++)
			{
				PinMeterNotch item = this.notches[i];
				if (item != null && item.IsMatchCountShown())
				{
					shown = true;
					break;
				}
			}
			if (!shown)
			{
				break;
			}
			yield return null;
		}
		this.MoveToCurrentNotchIndex(true);
		// GetComponent is used without a check, so this object needs an AudioSource for the sound
		// to play.
		base.GetComponent<AudioSource>().PlayOneShot(this.pinMeterSound);
		Singleton<TutorialController>.Instance.
			StartTutorialIfPrevStateComplete("Fight2_ExplainAbilityCharge");
		Singleton<TutorialController>.Instance.
			StartTutorialIfPrevStateComplete("Fight4_ExplainPinMeter");
	}

	public void ForcePin(int playerIndex)
	{
		// Moves by the full notch count: toward the high end for player 1 and toward index 0 for
		// any other index, which is enough to cross the whole meter. The move is still subject to
		// IncrementNotchIndex's submission, passive-phase and freeze checks.
		this.IncrementNotchIndex(Singleton<WPGame>.Instance.GetNotchCount() *
			(playerIndex != 1 ? -1 : 1), true, true);
	}

	/// <summary>
	/// Player 0 is pinned at the first notch and player 1 at the last; every other case returns
	/// false.
	/// </summary>
	public bool IsPlayerPinned(int playerIndex)
	{
		if (playerIndex == 0 && this.currentNotchIndex == 0)
		{
			return true;
		}
		if (playerIndex == 1 && this.currentNotchIndex == this.notches.Count - 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Without animation the handle snaps to the target; with animation only the target changes,
	/// and FixedUpdate eases the handle toward it.
	/// </summary>
	public void MoveToCurrentNotchIndex(bool animate = true)
	{
		this.destScrollbarValue = this.GetScrollbarValue(this.currentNotchIndex);
		if (!animate)
		{
			this.currentScrollbarValue = this.destScrollbarValue;
			if (this.scrollbar != null)
			{
				this.scrollbar.value = this.currentScrollbarValue;
			}
		}
	}

	public void ResetCurrentMatchCount()
	{
		this.currentMatchCount = 0;
	}

	/// <summary>
	/// Maps a notch index to 0..1; with 5 notches, index 1 gives 1/4 = 0.25. An out-of-range index,
	/// or fewer than two notches, gives 0.5.
	/// </summary>
	private float GetScrollbarValue(int notchIndex)
	{
		if (notchIndex >= 0 && notchIndex < this.notches.Count && this.notches.Count > 1)
		{
			return (float)notchIndex / ((float)this.notches.Count - 1f);
		}
		return 0.5f;
	}

	public void SetupNotches(int count)
	{
		// Old notches are destroyed first, so the list holds only the new set.
		this.ClearNotches();
		if (this.pinMeterNotchPrefab != null)
		{
			Transform transforms = (this.pinNotchesParent != null ?
				this.pinNotchesParent : base.transform);
			for (int i = 0; i < count; i++)
			{
				// The end notches are the pinned positions, so they get the pinned color.
				bool flag = (i == 0 || i == count - 1);
				GameObject gameObject = transforms.
					InstantiateAsChild(this.pinMeterNotchPrefab.gameObject);
				if (gameObject != null)
				{
					PinMeterNotch component = 
						gameObject.GetComponent(typeof(PinMeterNotch)) as PinMeterNotch;
					if (component != null)
					{
						component.Init(flag, (flag ? this.notchColor_Pinned :
							this.notchColor_Normal));
						this.notches.Add(component);
					}
				}
			}
			// Records the requested count even if some instances failed to produce a notch, so
			// this can differ from notches.Count; with no prefab it is left unchanged.
			this.notchCount = count;
		}
	}

	private void ClearNotches()
	{
		foreach (PinMeterNotch pinMeterNotch in this.notches)
		{
			if (pinMeterNotch == null)
			{
				continue;
			}
			// Unity destroys the object after the current frame, but the list is cleared at once,
			// so nothing keeps referring to the old notches.
			UnityEngine.Object.Destroy(pinMeterNotch.gameObject);
		}
		this.notches.Clear();
	}

	private void Update()
	{
		if (base.gameObject.activeInHierarchy)
		{
			this.UpdateUIElements();
		}
		// Rebuilds when the game's notch count differs from the last build, but only after a first
		// build has set notchCount.
		if (this.notchCount != 0 && Singleton<WPGame>.Instance.GetNotchCount() != 
			this.notchCount)
		{
			this.SetNotchCount(Singleton<WPGame>.Instance.GetNotchCount());
		}
	}

	private void FixedUpdate()
	{
		if (base.gameObject.activeInHierarchy && this.scrollbar != null &&
			this.currentScrollbarValue != this.destScrollbarValue)
		{
			// Each fixed step covers 8% of the remaining gap, and the value snaps to the target
			// within 0.002. Going from 0 toward 1, the first step reaches 0.08 and the second 0.08
			// + 0.92 × 0.08 = 0.1536.
			float single = 0.08f;
			float single1 = 0.002f;
			float currentScrollbarValue = this.destScrollbarValue - this.currentScrollbarValue;
			float single2 = this.currentScrollbarValue;
			if (Mathf.Abs(currentScrollbarValue) <= single1)
			{
				single2 = this.destScrollbarValue;
			}
			else
			{
				single2 = single2 + currentScrollbarValue * single;
			}
			this.currentScrollbarValue = single2;
			// Checked again after the step, so a move that lands within tolerance stops exactly on
			// the target instead of creeping toward it.
			if (Mathf.Abs(this.destScrollbarValue - this.currentScrollbarValue) <= single1)
			{
				this.currentScrollbarValue = this.destScrollbarValue;
			}
			this.UpdateUIElements();
		}
	}

	private void UpdateUIElements()
	{
		WPGame wPGame = Singleton<WPGame>.Instance;
		// Needs a game with at least two players; otherwise nothing is updated.
		if (wPGame == null || wPGame.Players == null || (int)wPGame.Players.Length < 2)
		{
			return;
		}
		if (this.scrollbar != null)
		{
			this.scrollbar.value = this.currentScrollbarValue;
		}
		if (this.p1Fill != null)
		{
			// Player 1's fill leads by p1FillOffset and player 2's takes the rest; at 0.5 with the
			// default offset, the fills are 0.55 and 0.45.
			this.p1Fill.fillAmount = this.currentScrollbarValue + this.p1FillOffset;
		}
		if (this.p2Fill != null)
		{
			this.p2Fill.fillAmount = 1f - this.p1Fill.fillAmount;
		}
		if (this.p1Glowfx != null && this.p2Glowfx != null)
		{
			RectTransform rectTransforms = this.p1Glowfx.transform as RectTransform;
			RectTransform rectTransforms1 = this.p2Glowfx.transform as RectTransform;
			// Glow heights scale linearly between the min and max widths. At 0.25 with the
			// defaults, player 1 gets 2 + 0.25 × 1198 = 301.5 and player 2 gets 900.5.
			RectTransformExtensions.SetHeight(rectTransforms, Mathf.Lerp(this.glowFXMinWidth,
				this.glowFXMaxWidth, this.currentScrollbarValue));
			RectTransformExtensions.SetHeight(rectTransforms1, Mathf.Lerp(this.glowFXMinWidth,
				this.glowFXMaxWidth, 1f - this.currentScrollbarValue));
		}
	}

	/// <summary>
	/// Player 0 gets the current index and player 1 gets the notches after it; 7 notches at index 2
	/// give 2 and 4. Any other index gives 0.
	/// </summary>
	public int GetNotchesLeftToPin(int playerIndex)
	{
		switch (playerIndex)
		{
			case 0:
				{
					return this.currentNotchIndex;
				}
			case 1:
				{
					return this.notches.Count - this.currentNotchIndex - 1;
				}
		}
		return 0;
	}

	public int GetNotchCount()
	{
		if (this.notches == null)
		{
			return 0;
		}
		return this.notches.Count;
	}

	/// <summary>
	/// Keeps the relative position across a rebuild: index 3 of 6 is a ratio of 0.5, which lands on
	/// index 5 of 10. With no previous build the ratio is 0.5.
	/// </summary>
	public void SetNotchCount(int count)
	{
		float single = (this.notchCount == 0 ? 0.5f :
			(float)this.currentNotchIndex / (float)this.notchCount);
		this.SetupNotches(count);
		int num = Mathf.FloorToInt((float)this.notchCount * single);
		this.SetCurrentNotchIndex(num, false);
		this.MoveToCurrentNotchIndex(false);
	}

	public void AddFreezeCounter(int amount)
	{
		// The lock tween plays only on a change from no locked turns to some, and the chain
		// geometry is measured first so the chains aim from the current handle position.
		if (this.freezeCounter == 0 && amount > 0 && this.lockMeterTween != null)
		{
			this.UpdateLockTweenParams();
			this.lockMeterTween.Play();
		}
		this.freezeCounter += amount;
		if (this.freezeCounter < 0)
		{
			this.freezeCounter = 0;
		}
		if (this.lockedTurnsText != null)
		{
			((TMPro.TMP_Text)this.lockedTurnsText).text = this.freezeCounter.ToString();
		}
		// The unlock tween plays only when a negative amount brings the counter to zero; a counter
		// that is already zero replays it too.
		if (this.freezeCounter == 0 && amount < 0 && this.unlockMeterTween != null)
		{
			this.unlockMeterTween.Play();
		}
	}

	public void FreezeForAbilityUsage()
	{
		this.frozenForAbilityUsage = true;
	}

	public void UnfreezeForAbilityUsage()
	{
		this.frozenForAbilityUsage = false;
	}

	public bool IsFrozen()
	{
		// Frozen while the ability flag is set or any locked turns remain.
		return (this.frozenForAbilityUsage ? true : this.freezeCounter > 0);
	}

	/// <summary>
	/// Takes one locked turn off, plays the unlock tween on reaching zero, refreshes the label, and
	/// always clears the ability freeze.
	/// </summary>
	public void ProcessPinMeterFreeze()
	{
		if (this.freezeCounter > 0)
		{
			this.freezeCounter--;
			if (this.freezeCounter == 0 && this.unlockMeterTween != null)
			{
				this.unlockMeterTween.Play();
			}
		}
		if (this.lockedTurnsText != null)
		{
			((TMPro.TMP_Text)this.lockedTurnsText).text = this.freezeCounter.ToString();
		}
		this.frozenForAbilityUsage = false;
	}

	/// <summary>
	/// Aims four lock chains. Chains 2 and 3 are first placed on the handle, then each chain's
	/// start and target are converted to canvas-centred coordinates to get the lengths and angles
	/// for the lock tween. The chain and target arrays need four entries each.
	/// </summary>
	private void UpdateLockTweenParams()
	{
		if (this.lockMeterTween == null)
		{
			return;
		}
		UnityEngine.Vector3 position = this.scrollbar.handleRect.position;
		this.lockChainsTransforms[2].position = position;
		this.lockChainsTransforms[3].position = position;
		RectTransform component = this.hudCanvas.GetComponent<RectTransform>();
		Canvas canvas = this.hudCanvas.GetComponent<Canvas>();
		UnityEngine.Camera worldCamera = canvas.worldCamera;
		UnityEngine.Vector3[] vector3Array = new UnityEngine.Vector3[4];
		UnityEngine.Vector3[] vector3Array1 = new UnityEngine.Vector3[4];
		for (int i = 0; i < 4; i++)
		{
			// Viewport coordinates times the canvas size, minus half that size, give a position
			// relative to the canvas centre; viewport (0.75, 0.5) on a 1000×600 canvas maps to
			// (250, 0).
			UnityEngine.Vector3 vector3 = worldCamera.WorldToViewportPoint(
				this.lockChainsTransforms[i].position);
			float single = vector3.x;
			UnityEngine.Vector2 sizeDelta = component.sizeDelta;
			float single1 = single * sizeDelta.x;
			UnityEngine.Vector2 vector2 = component.sizeDelta;
			float single2 = single1 - vector2.x * 0.5f;
			float single3 = vector3.y;
			vector2 = component.sizeDelta;
			float single4 = single3 * vector2.y;
			UnityEngine.Vector2 sizeDelta1 = component.sizeDelta;
			vector3Array[i] = new UnityEngine.Vector2(single2, single4 - sizeDelta1.y * 0.5f);
			UnityEngine.Vector3 vector31 = worldCamera.WorldToViewportPoint(
				this.lockChainsTargets[i].position);
			float single5 = vector31.x;
			UnityEngine.Vector2 vector22 = component.sizeDelta;
			float single6 = single5 * vector22.x;
			vector2 = component.sizeDelta;
			float single7 = single6 - vector2.x * 0.5f;
			float single8 = vector31.y;
			UnityEngine.Vector2 sizeDelta2 = component.sizeDelta;
			float single9 = single8 * sizeDelta2.y;
			UnityEngine.Vector2 sizeDelta3 = component.sizeDelta;
			vector3Array1[i] = new UnityEngine.Vector2(single7, single9 - sizeDelta3.y * 0.5f);
		}
		float[] singleArray = new float[4];
		float[] singleArray1 = new float[4];
		for (int j = 0; j < 4; j++)
		{
			singleArray[j] = UnityEngine.Vector3.Distance(vector3Array[j], vector3Array1[j]);
			UnityEngine.Vector3 vector32 = vector3Array1[j] - vector3Array[j];
			// Vector3.Angle is unsigned (0 to 180) and measured against this object's right axis,
			// so each chain's angle is flipped or offset separately below.
			singleArray1[j] = UnityEngine.Vector3.Angle(vector32, base.transform.right);
		}
		singleArray1[0] = 180f - singleArray1[0];
		singleArray1[2] = singleArray1[2] * -1f;
		singleArray1[3] = singleArray1[3] - 180f;
		// The lock tween's object needs at least four TweenWidth components and two TweenRotation
		// components; they are matched to chains by component order.
		TweenWidth[] tweenWidthArray = this.lockMeterTween.GetComponents<TweenWidth>();
		TweenRotation[] tweenRotationArray = this.lockMeterTween.GetComponents<TweenRotation>();
		for (int k = 0; k < 4; k++)
		{
			tweenWidthArray[k].to = singleArray[k];
		}
		tweenRotationArray[0].to = new UnityEngine.Vector3(0f, 0f, singleArray1[0]);
		tweenRotationArray[1].to = new UnityEngine.Vector3(0f, 0f, singleArray1[1]);
		// Chains 2 and 3 are turned directly instead of through a tween, and Rotate adds to their
		// existing rotation.
		this.lockChainsTransforms[2].Rotate(0f, 0f, singleArray1[2]);
		this.lockChainsTransforms[3].Rotate(0f, 0f, singleArray1[3]);
	}

	public void FireUnlockParticle()
	{
		if (this.unlockFXPrefab != null)
		{
			// The unlock effect is created as a child of the scrollbar handle, so it appears at
			// the handle.
			UnityExtensions.InstantiateAsChild(
				this.scrollbar.handleRect, this.unlockFXPrefab);
		}
	}

	/// <summary>
	/// Pinned turns on that side's warning light and hides its handle glows; unpinned does the
	/// reverse. Only the chosen side is touched.
	/// </summary>
	public void SetPinnedFX(bool isP1, bool isPinned)
	{
		if (isP1)
		{
			if (this.pinnedLightP1 != null)
			{
				this.pinnedLightP1.SetActive(isPinned);
			}
			GameObject[] gameObjectArray = this.handleGlowsP1;
			for (int i = 0; i < (int)gameObjectArray.Length; i++)
			{
				GameObject gameObject = gameObjectArray[i];
				if (gameObject != null)
				{
					gameObject.SetActive(!isPinned);
				}
			}
		}
		if (!isP1)
		{
			if (this.pinnedLightP2 != null)
			{
				this.pinnedLightP2.SetActive(isPinned);
			}
			GameObject[] gameObjectArray1 = this.handleGlowsP2;
			for (int j = 0; j < (int)gameObjectArray1.Length; j++)
			{
				GameObject gameObject1 = gameObjectArray1[j];
				if (gameObject1 != null)
				{
					gameObject1.SetActive(!isPinned);
				}
			}
		}
	}

	/// <summary>
	/// Toggles only the warning light and leaves the handle glows as they are.
	/// </summary>
	public void SetWarningLight(bool isP1, bool lightOn)
	{
		if (isP1 && this.pinnedLightP1 != null)
		{
			this.pinnedLightP1.SetActive(lightOn);
		}
		if (!isP1 && this.pinnedLightP2 != null)
		{
			this.pinnedLightP2.SetActive(lightOn);
		}
	}

	/// <summary>
	/// Plays the danger tween for pin counts 1 to 3; any other value does nothing.
	/// </summary>
	public void updateDangerIcons(int pinCount)
	{
		switch (pinCount)
		{
			case 1:
				{
					this.dangerState_1_Tween.Play();
					return;
				}
			case 2:
				{
					this.dangerState_2_Tween.Play();
					return;
				}
			case 3:
				{
					this.dangerState_3_Tween.Play();
					return;
				}
			default:
				{
					return;
				}
		}
	}


	/// <summary>
	/// Returns whether the number was written; a missing or inactive text leaves it unchanged and
	/// returns false.
	/// </summary>
	public bool setBreakoutDamage(int pinnedGemCount)
	{
		if (this.breakoutDamageText == null || !this.breakoutDamageText.gameObject.activeSelf)
		{
			return false;
		}
		((TMPro.TMP_Text)this.breakoutDamageText).text = pinnedGemCount.ToString();
		if (this.pulseTargetDomNumberTween != null)
		{
			this.pulseTargetDomNumberTween.Play();
		}
		return true;
	}

	public void showDominationTween(MisaFen.PlayerType pinnedPlayer)
	{
		this.pinnedPlayerShownTween = pinnedPlayer;
		// PlayerType.User gets the player tween; any other type gets the opponent tween.
		UITweenController uITweenController = (pinnedPlayer != MisaFen.PlayerType.User ?
			this.showDominationOpp : this.showDominationPlayer);
		if (uITweenController != null)
		{
			uITweenController.Play();
		}
	}

	public bool IsDominationTweenPlaying()
	{
		// Only the opponent show tween is checked here.
		if (this.showDominationOpp == null)
		{
			return false;
		}
		return this.showDominationOpp.AnyTweenPlaying();
	}

	public void hideDominationTween()
	{
		// Uses the side stored by showDominationTween; before any show, the field's default value
		// decides which tween plays.
		UITweenController uITweenController = (
			this.pinnedPlayerShownTween != MisaFen.PlayerType.User ?
			this.hideDominationOpp : this.hideDominationPlayer);
		if (uITweenController != null)
		{
			uITweenController.Play();
		}
	}
}
