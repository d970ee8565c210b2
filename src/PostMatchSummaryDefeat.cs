/*
 * Holds Inspector-assigned references for the defeat summary screen, grouped by game mode: The
 * Road, VS, Gauntlet Blitz and Faction Feud, plus a defeat tip and one tween controller per
 * summary. It has no methods or state of its own. Other code fills the text fields and plays the
 * tweens, so renaming a field here drops its serialized link in the scene or prefab.
 */
using Athena.Resources;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityTimer;

public class PostMatchSummaryDefeat : MonoBehaviour {

    /// <summary>
    /// Public fields are serialized by Unity even without SerializeField, so the attribute adds
    /// nothing here. The Header strings only group the fields in the Inspector and have no effect
    /// at runtime.
    /// </summary>
    [Header ("The Road")]
    [SerializeField] public LORNETIATextMeshProUGUI roadDefeatSpeechBubble;
    [SerializeField] public LORNETIATextMeshProUGUI healthPackCounter;
    
    [Header ("VS")]
    [SerializeField] public LORNETIATextMeshProUGUI vsDefeatOppName;
    [SerializeField] public LORNETIATextMeshProUGUI vsDefeatNotorietyLoss;
    [SerializeField] public LORNETIATextMeshProUGUI vsDefeatNotoriety;

    [Header ("Guantlet Bliltz")]
    [SerializeField] public LORNETIATextMeshProUGUI blitzDefeatRewardName;
    [SerializeField] public RectTransform blitzDefeatRewardSpawnPoint;

    [Header ("Faction Feud")]
    [SerializeField] public LORNETIATextMeshProUGUI feudDefeatWarScoreDelta;
    [SerializeField] public LORNETIATextMeshProUGUI feudDefeatWarScore;
    [SerializeField] public LORNETIATextMeshProUGUI feudAllyNameDefeat;
    [SerializeField] public Image feudAllyFactionLogoDefeat;
    [SerializeField] public LORNETIATextMeshProUGUI feudOppNameDefeat;
    [SerializeField] public Image feudOppFactionLogoDefeat;
    [SerializeField] public LORNETIATextMeshProUGUI feudOppDefeatWarScore;

    [Header("Defeat Tips")]
    [SerializeField] public PostMatchDefeatTip quoteTip;

    [Header("Tween Controllers - Summaries")]
    [SerializeField] public UITweenController defeatRoadShowTween;
    [SerializeField] public UITweenController defeatVSShowTween;
    [SerializeField] public UITweenController defeatBlitzShowTween;
    [SerializeField] public UITweenController defeatFeudShowTween;
    [SerializeField] public UITweenController defeatFeudShowNoWarScoreTween;

}
