using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using MisaFen.Loot;
using MisaFen.AssetBundlesRedux;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Popup that shows one wrestler's info and can cycle through a list of wrestlers; cycleIndex
/// indexes both Wrestlers and WrestlerPositions, so the two lists must stay the same length.
/// </summary>
public class BattleSuperstarInfoPopupController : MonoBehaviour
{
	// To avoid spelling errors.
	public const string prefabName = "frontEnd_ssinfopopup";
	
	// The wrestler associated with this popup.
	WrestlerItem Wrestler;
	
	List<WrestlerItem> Wrestlers;
	
	List<Vector3> WrestlerPositions;
	
    int cycleIndex;

	// Name of the Battle Character Info Popup prefab.
	public string BattlePopupPrefabName = "battle_char_info_popup";
	
	// The root position of pointer.	
	public GameObject PointerRoot;
	
	// The pointer game object.	
	public GameObject Pointer;

	// Start Tween.
    public UITweenController ShowTweens;
    public UITweenController HideTweens;

    public UITweenController CycleOutTweens;
    public UITweenController CycleInTweens;
			
	public UITweenController ShowPointer;
	public UITweenController HidePointer;
    
	public GameObject NextPrevButtonsRoot;
	public GameObject Offset;
	public GameObject OffsetArrows;

	public UnityEngine.UI.Image FlatBackground;
	
	public GameObject CharInfo_Attach;
	public BattleCharInfoPopupController CharInfoScript;

	// The superstar name.
	public LORNETIATextMeshProUGUI SuperstarNameLabel;

	// The superstar nickname, if existed.
	public LORNETIATextMeshProUGUI SuperstarNicknameLabel;
	
	public GameObject BoostExpandableList;
	public GameObject BoostScrollableList;
	public GameObject BoostScrollableParent;
	
	public GameObject BoostTileObject;
	
	public GameObject NoBoostsObject;
	
	// The gem values.
	public LORNETIATextMeshProUGUI GemValuePower;
	public LORNETIATextMeshProUGUI GemValueAttack;
	public LORNETIATextMeshProUGUI GemValueAgility;
	public LORNETIATextMeshProUGUI GemValueTechnique;
	public LORNETIATextMeshProUGUI GemValueResilience;
	public LORNETIATextMeshProUGUI GemValueCheat;
	
	// The health value.
	public LORNETIATextMeshProUGUI HealthValue;

	// Fil image for health.
	public Image HealthBar;
	
	// Sounds.	
	public AudioClip ShowSound;
	public AudioClip HideSound;

	// Whether the opponent version is shown.
	bool isOpp;
	
	// Saving active boosts.
	private List<Boost> ActiveBoosts = new List<Boost>();

	[Header("ColorPalettes")]

	public Image Img_Outline;
	
	public Image Img_Background;
	
	public Image Img_Hive;
	
	public Image Img_Fillbar;
	
	public Image Img_GemBackground;
	
	public Image Img_GemEdge;
	
	public Image Img_NameGlow;
	
	public Image Img_ArrowPrev;
	
	public Image Img_ArrowNext;
	
	public Color PlayerOutline;

	public Color PlayerBackground;
	
	public Color PlayerHive;
	
	public Sprite PlayerFillBar;
	
	public Color OppOutline;
	
	public Color OppBackground;
	
	public Color OppHive;
	
	public Sprite OppFillBar;
		
	/// <summary>
	/// startingIndex must be a valid index into wrestlerItems; it is not clamped here, and an empty
	/// list throws on the Show call below.
	/// </summary>
	public void ShowList(List<WrestlerItem> wrestlerItems, List<Vector3> wrestlerPositions, bool isOpponent = false, int startingIndex = 0, bool reConfigForBattle = false) {
		
		Wrestlers         = wrestlerItems;
		WrestlerPositions = wrestlerPositions;
		cycleIndex        = startingIndex;
		
		if(reConfigForBattle) {
			
			ReConfigure(
				inBattle: true,
				isOpponent
			);			
		}
		
		// Then show the popup based on the first index superstar.
		Show(Wrestlers[cycleIndex], isOpponent);
	}
	
	// Public method for showing this popup.
	// Parameters:
	//   - WrestlerItem wrestlerItem: Indicated wrestler. Will display Wresler infomations.
	//   - bool isOpponent          : Whether the wrestler belongs to the opponent.
	public void Show(WrestlerItem wrestlerItem, bool isOpponent = false) {
		
		Offset.SetActive(true);
		// The offset and arrows are placed before the null check, so the panel is still activated
		// and moved even when the wrestler is null.
		Offset.transform.SetLocalPositionY(!isOpponent ? 325f : 160f);
		
		if(OffsetArrows != null) {
			OffsetArrows.transform.SetLocalPositionY(!isOpponent ? -190f : -30f);
		}

		// Set the wrestler.
		Wrestler = wrestlerItem;
		if (Wrestler == null)
			return;

		isOpp = isOpponent;
		
		UpdateWrestlerInfo(Wrestler, isOpponent: isOpponent);
		
		// Play sound.
		Singleton<LORNETIASoundPlayer>.Instance.Play(ShowSound, false);

		// Start tween to show.
		if (ShowTweens) {
            ShowTweens.Play();
		}

		// Next and previous buttons appear only when at least two entries are non-null; null
		// entries are still counted by CycleWrestlers, which skips over them through StartCycle.
		bool validBattle = false;
		if(Wrestlers != null) {
			
			int validWrestlers = 0;
			
			for(int i=0; i<Wrestlers.Count; i++) {
				
				if(Wrestlers[i] != null) {
					validWrestlers++;
				}
			}
			
			if(validWrestlers > 1) {
				validBattle = true;
			}
		}

		NextPrevButtonsRoot.SetActive(validBattle);
		
		ReColor();
	}

	/// <summary>
	/// A null wrestler is skipped by cycling again in the same direction, so a list made only of
	/// nulls would recurse without end.
	/// </summary>
	public void StartCycle(WrestlerItem wrestlerItem, bool isNext) {
		Wrestler = wrestlerItem;
		if (Wrestler == null) {
			CycleWrestlers(isNext);
			return;
		}
		
		// Start tween to hide.
		if(CharInfoScript != null) {
			// The new wrestler's info is filled in only after the outro tween finishes, so the old
			// content stays visible while it slides out.
			CharInfoScript.outroTween.PlayWithCallback(
				new EventDelegate.Callback(FinishCycle),
				showVfx: true
			);
		} else {
			FinishCycle();
		}

		if(HidePointer != null) {
			HidePointer.Play();
		}
	}
	
	// Actually update the wrestler info and its boosts.
	public void FinishCycle() {
		UpdateWrestlerInfo(Wrestler, isOpponent: isOpp);
		UpdateActiveBuffs(isOpp);
	}
	
	public void UpdateWrestlerInfo(WrestlerItem wrestler, bool isOpponent = false) {
		
		// Instantiate char info popup.
		if (CharInfoScript == null) {
			// The info popup is created lazily on first use and reused for every later wrestler.
			GameObject charInfoObj = CharInfo_Attach.InstantiateAsChild(UIPrefabs.GetPrefab("battle_char_info_popup"));
       		CharInfoScript = charInfoObj.GetComponent<BattleCharInfoPopupController>();
		}
		
		// Start char info popup.
		CharInfoScript.PopulateContent(
			wrestler, isOpponent
		);
		if (CharInfoScript.CloseButtonObject != null) {
			CharInfoScript.CloseButtonObject.SetActive(false);
		}
		
		// Reset wrestler char superstar info popup.
		CharInfoScript.introTween.Play();
		
		// Pointer.
		if (PointerRoot != null) {
			// Requires WrestlerPositions to be set and to hold an entry at cycleIndex whenever
			// PointerRoot is assigned, even for a single Show call.
			PointerRoot.transform.position = WrestlerPositions[cycleIndex];
			if(!isOpponent) {
				PointerRoot.transform.AddLocalPositionY(60f);
			}
			
			float _rotateAngle = !isOpponent ? 90f : -90f;
			
			// The pointer rotation depends on the position on the viewport.
			float lerpByX = Mathf.Abs((PointerRoot.transform.position.x + 2f) / 4f);
			Quaternion pointerRotation = Quaternion.Lerp(Quaternion.Euler(0, 0, _rotateAngle-33.333f), Quaternion.Euler(0, 0, _rotateAngle+33.333f), lerpByX);
				
			PointerRoot.transform.localRotation = pointerRotation;
		}

		if(ShowPointer != null) {
			ShowPointer.Play();
		}
	}
	
	// Regular update.
    private void Update() {
	    // Health is polled every frame only in the battle scene, where HP changes during play.
	    if(LORNETIASingleton<SceneFlowManager>.Instance.GetCurrentScene() == SceneFlowManager.Scene.Battle) {
		    if(Wrestler != null) {
			    UpdateSuperstarHealth(isOpp);
		    }
	    }
    }
	 
	// As name stated.
	// This method will update the super star's health amount.
	public void UpdateSuperstarHealth(bool isOpponent = false) {
		
		// Opponent health is scaled by the first AI stats factor of the quest loadout containing
		// this wrestler's group; the last match wins. Faction feuds always use the unscaled value.
		float factor = 1f;
		QuestData q  = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		
		if(q != null) {
			
			if(isOpponent) {
				for (int index = 0; index < q.SetLoadouts.Count; ++index) {
					
					if (q.SetLoadouts[index].WrestlerID.Contains(Wrestler.Form.GroupID)) {
						factor = q.SetLoadouts[index].AIStatsFactors[0];
					}
				}
			}
		}
		
		if(Wrestler.InFactionFeud) {
			factor = 1f;
		}
		
		int hp;
		
		if(LORNETIASingleton<SceneFlowManager>.Instance.GetCurrentScene() == SceneFlowManager.Scene.Battle) {
			if(isOpponent) {
				hp = (int)Singleton<WPGame>.Instance.Players[1].HP;
			} else {
				hp = (int)Singleton<WPGame>.Instance.Players[0].HP;
			}
		} else {
			hp = (int)(Singleton<BoostController>.Instance.GetWrestlerHealthBoost(Wrestler, false, isOpponent) * factor);
		}

		int maxHp         = (int)(Singleton<BoostController>.Instance.GetWrestlerHealthBoost(Wrestler, true, isOpponent) * factor);
		// Clamp01 keeps the bar between 0 and 1 when hp exceeds maxHp; a maxHp of 0 gives NaN or
		// infinity before clamping.
		float barFillAmount = Mathf.Clamp01((float) hp / (float) maxHp);

		HealthValue.text   = hp.ToString() + " / " + maxHp.ToString();
		HealthBar.fillAmount = barFillAmount;
	}

	// Update all "in battle" buffs.
	public void UpdateActiveBuffs(bool isOpponent) {
		
		if (Singleton<BoostController>.HasInstance) {
			
			int index = 0;
			if(isOpponent) {
				index = 1;
			}
			
			// Preview buffs are fetched only outside the battle scene, so in battle the list stays
			// empty and the popup shows "no boosts".
			IEnumerable<BuffData> buffs = null;	
			
			if(!LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene()) {
				buffs = Singleton<BoostController>.Instance.GetPreviewBuffs(index, Wrestler.Form.SSGroup.ID);
			}
			
			ActiveBoosts.Clear();
			if (buffs != null) {
				
				foreach (BuffData buff in buffs) {
					
					// Gear buffs are never listed as boosts.
					if (buff.Source == BuffData.BuffSource.Gear) 
						continue;
					
					Boost newBoost = null;	
					// Opponent trainer buffs use the AI wording of their description.
					if(isOpponent && buff.Source == BuffData.BuffSource.Trainer) {
						newBoost = new Boost(buff.IconName, buff.DescAI, buff.TrainerRarity);
					} else {
						newBoost = new Boost(buff.IconName, buff.Desc, buff.TrainerRarity);
					}

					ActiveBoosts.Add(newBoost);
				}
			
			}
		}
		
		// Show boosts.
		UpdateBoostList();
	}
	
	// Update this popup.
	public void UpdateBoostList() {		
		
		// Both lists are cleared and hidden before repopulating, so tiles never pile up across
		// updates.
		ResetListObject(BoostExpandableList);
		ResetListObject(BoostScrollableList);
		
		NoBoostsObject.SetActive(false);
		
		// If more then zero, but less then three
		if(ActiveBoosts.Count > 0 && ActiveBoosts.Count <= 3) {
			BoostExpandableList.SetActive(true);
			
			foreach (Boost boost in ActiveBoosts) {
				GameObject boostObj = BoostExpandableList.InstantiateAsChild(BoostTileObject);
				BattleSuperstarInfoBoostTileController boostScript = boostObj.GetComponent<BattleSuperstarInfoBoostTileController>();
				
				boostScript.Populate(boost.IconName, boost.BoostBenefit, boost.Rarity);
			}
			
		} else if(ActiveBoosts.Count > 3) {
			BoostScrollableParent.SetActive(true);
			BoostScrollableList.SetActive(true);
			
			foreach (Boost boost in ActiveBoosts) {
				GameObject boostObj = BoostScrollableList.InstantiateAsChild(BoostTileObject);
				BattleSuperstarInfoBoostTileController boostScript = boostObj.GetComponent<BattleSuperstarInfoBoostTileController>();
				
				boostScript.Populate(boost.IconName, boost.BoostBenefit, boost.Rarity);
			}
		} else {
			NoBoostsObject.SetActive(true);
		}
	}
	
	// Update popup list.
	private void ResetListObject(GameObject g) {
		
		g.transform.DestroyAllChildren();
		g.SetActive(false);
	}
	
	// Hide then distroy.
	public void HideAndDestroy() {
		
		// Play sound.
		Singleton<LORNETIASoundPlayer>.Instance.Play(HideSound, false);

		// Start tween to hide.
		if(CharInfoScript != null) {
			// The outro callback is FinishCycle, which repopulates and replays the intro while the
			// popup hides.
			CharInfoScript.outroTween.PlayWithCallback(
				new EventDelegate.Callback(FinishCycle),
				showVfx: true
			);
		}
		
		if(HidePointer != null) {
			HidePointer.Play();
		}
		
		// Destroy the popup game object after finish the animation.
		if(HideTweens != null) {
			// Destruction waits for the hide tween so the animation is not cut off.
			HideTweens.PlayWithCallback(
				new EventDelegate.Callback(() => { Destroy(gameObject); }),
				showVfx: true
			);
		} else {
			Destroy(gameObject);
		}
	}

	// On Click close popup.
	public void HeroPortraitCloseInfo() {
		
	}

	// On Click close popup.
	public void OnClickClose() {
		
		HideAndDestroy();
	}

	// On Click next page display wrestler info.
	public void OnClickNext() {
		
		CycleWrestlers(true);
	}

	// On Click previous page display wrestler info.
	public void OnClickPrevious() {

		CycleWrestlers(false);
	}

	// Cycle through wrestlers.
	public void CycleWrestlers(bool isNext) {
		
		// cycle to next wrestler.
		if(isNext) { 
			cycleIndex++;
		} else {
			cycleIndex--;
        }
        
        if(cycleIndex < 0) {
	        // Wraps around at both ends; for example, with three wrestlers, going back from 0
	        // gives 2.
	        cycleIndex = Wrestlers.Count-1;  // Loop around from top to bottom
	        
        } else if (cycleIndex >= Wrestlers.Count) {
	        cycleIndex = 0;  // Loop around from bottom to top
	    }

        // Assumes the first tween of each cycle controller is a TweenPosition; a different type
        // throws on the cast. The old content exits opposite to the new content's entry.
        TweenPosition cycleOutTween = (TweenPosition)CycleOutTweens.Tweens[0];
        cycleOutTween.to = new Vector3(isNext ? -600f : 600f, 0f, 0f);

        TweenPosition cycleInTween = (TweenPosition)CycleInTweens.Tweens[0];
        cycleInTween.from = new Vector3(isNext ? 600f : -600f, 0f, 0f);
        
        StartCycle(Wrestlers[cycleIndex], isNext);
	}
	
	// Close then cycle to a indicate index	
	public void CycleToIndex(int newIndex = 0) {
		
		// Already the same idnex.
		if(newIndex == cycleIndex) {
			return;
		}
		
		bool isNext = newIndex > cycleIndex;
		
		// switch index.
		cycleIndex = newIndex;

        TweenPosition cycleOutTween = (TweenPosition)CycleOutTweens.Tweens[0];
        cycleOutTween.to = new Vector3(isNext ? -600f : 600f, 0f, 0f);

        TweenPosition cycleInTween = (TweenPosition)CycleInTweens.Tweens[0];
        cycleInTween.from = new Vector3(isNext ? 600f : -600f, 0f, 0f);
        
        StartCycle(Wrestlers[cycleIndex], isNext);
	}

	public void ReColor() {
	}
	
	public void ReConfigure(bool inBattle = true, bool isOpponent = false) {
		
		if(inBattle) {
			
			// In battle the panel is shrunk and slides in from the owner's side, left for the
			// player and right for the opponent.
			Offset.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
			FlatBackground.gameObject.SetActive(false);
			
	        TweenPosition showTween = (TweenPosition)ShowTweens.Tweens[0];
	        showTween.from = new Vector3(isOpponent ? 600f : -600f, 0f, 0f);
	        
	        TweenPosition hideTween = (TweenPosition)HideTweens.Tweens[0];
	        hideTween.to = new Vector3(isOpponent ? 600f : -600f, 0f, 0f);
		} else {
			
			Offset.transform.localScale = Vector3.one;
			FlatBackground.gameObject.SetActive(true);
		}
	}
}
