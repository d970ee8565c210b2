/*
 * Displays one war score metric row. The name is passed through a localization lookup and the
 * score is shown as digits; the rewards screen plays RevealTween.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

public class WarScoreMetricTileScript : MonoBehaviour
{

    public LORNETIATextMeshProUGUI scoringMetric;
    public LORNETIATextMeshProUGUI val_scoringMetricScore;
    public UITweenController RevealTween;

    public void Populate(string metricName, int score)
    {
        scoringMetric.text = LORNETIALocalization.Get(metricName);
        val_scoringMetricScore.text = score.ToString();

    }

}
