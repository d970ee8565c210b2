/*
 * Holds Inspector-assigned references for the victory summary screen, grouped by game mode like
 * the defeat summary. The Road keeps arrays of name and tagline labels. VS keeps opponent, win
 * streak, notoriety and fame labels. Blitz keeps the next-fight labels and a spawn point. Faction
 * Feud keeps the ally and opponent names, logos and war scores. The class has no logic, and other
 * code fills these fields and plays the tweens. Renaming a field breaks its serialized link in the
 * scene or prefab.
 */
using Athena.Resources;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityTimer;

public class PostMatchSummaryVictory : MonoBehaviour {
    [Header ("The Road")]
    [SerializeField] public LORNETIATextMeshProUGUI roadVictorySpeechBubble;
    /// <summary>
    /// Names and taglines are separate arrays, and nothing in this class keeps their lengths equal,
    /// so code that indexes them in step relies on the scene setup.
    /// </summary>
    [SerializeField] public LORNETIATextMeshProUGUI[] roadVictoryNames;
    [SerializeField] public LORNETIATextMeshProUGUI[] roadVictoryTaglines;
    
    [Header ("VS")]
    [SerializeField] public LORNETIATextMeshProUGUI vsVictorySSOppName;
    [SerializeField] public LORNETIATextMeshProUGUI vsVictorySSOppNoteriety;
    [SerializeField] public LORNETIATextMeshProUGUI vsVictorySSWinStreak;
    [SerializeField] public LORNETIATextMeshProUGUI vsVictorySSNoteriety;
    [SerializeField] public LORNETIATextMeshProUGUI vsVictorySSFame;

    [Header ("Guantlet Bliltz")]
    [SerializeField] public LORNETIATextMeshProUGUI blitzVictoryNextUpName;
    [SerializeField] public LORNETIATextMeshProUGUI blitzVictoryNextUpTagline;
    [SerializeField] public LORNETIATextMeshProUGUI blitzVictoryNextFightNumber;
    [SerializeField] public RectTransform nextBlitzPrizeSpawnPoint;

    [Header ("Faction Feud")]
    [SerializeField] public LORNETIATextMeshProUGUI feudOppName;
    [SerializeField] public Image feudOppFactionLogo;
    [SerializeField] public LORNETIATextMeshProUGUI feudOppWarScore;
    [SerializeField] public LORNETIATextMeshProUGUI feudAllyName;
    [SerializeField] public Image feudAllyFactionLogo;
    [SerializeField] public LORNETIATextMeshProUGUI feudAllyWarScore;

    [Header("Tween Controllers - Summaries")]
    [SerializeField] public UITweenController summaryRoadShowTween;
    [SerializeField] public UITweenController summaryVSOppInfoShowTween;
    /// <summary>
    /// VS and Feud opponent info each get a show tween and a hide tween, while Road and Blitz only
    /// get a show tween.
    /// </summary>
    [SerializeField] public UITweenController summaryVSOppInfoHideTween;
    [SerializeField] public UITweenController summaryVSNextInfoShowTween;
    [SerializeField] public UITweenController summaryBlitzShowTween;
    [SerializeField] public UITweenController summaryFeudOppInfoShowTween;
    [SerializeField] public UITweenController summaryFeudOppInfoHideTween;
    [SerializeField] public UITweenController summaryFeudAllyInfoShowTween;

}
