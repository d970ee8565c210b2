/*
 * Builds and animates the post-match war score summary. The static factory instantiates the prefab
 * under a parent. Populate fills one tile per positive score metric found in the breakdown
 * dictionary and resets the total label to zero. RevealSequence then plays each tile in turn while
 * counting the total up. PopulateBreakdown adds to metricTiles and scores together, so index i of
 * one matches index i of the other, which RevealSequence relies on. Populate must run before
 * RevealSequence, because the lists are only created there.
 */
using UnityEngine;
using MisaFen;
using System.Collections.Generic;
using System.Collections;
using TMPro;

public class PostMatchWarScoreRewardsScript : MonoBehaviour
{
	public const string prefabName = "battle_postMatchWarScoreRewards";

	public GameObject WarScoreMetricTile_Prefab;
    public GameObject MetricGrid;

    public LORNETIATextMeshProUGUI val_TotalAmt;
    public LORNETIATextMeshProUGUI val_Multiplier;

    public UITweenController RevealMultiplierTween;

    /// <summary>
    /// These lists are created on the first Populate and never cleared, so a second Populate
    /// appends to what is already there.
    /// </summary>
    List<WarScoreMetricTileScript> metricTiles;
	List<int> scores;

    /// <summary>
    /// Holds the largest multiplier seen across the metrics; RevealSequence applies it only when it
    /// is above 1.
    /// </summary>
    float scoreMultiplier;

	/// <summary>
	/// Returns null when the instantiated object has no PostMatchWarScoreRewardsScript component.
	/// </summary>
	public static PostMatchWarScoreRewardsScript CreatePostMatchWarScoreRewards(Transform parent)
	{
		PostMatchWarScoreRewardsScript ret = null;
		// instantiate in hierarchy as child of parent transform
		GameObject go = UnityExtensions.InstantiateAsChild(parent, UIPrefabs.GetPrefab(prefabName));
		go.SetActive(true);
		
		// get component
		if (go != null)
		{
			ret = go.GetComponent<PostMatchWarScoreRewardsScript>();
		}
		return ret;
	}

	public void Populate(int? _matchWarScore, Dictionary<string,object> _scoreBreakdown)
    {
		if(metricTiles == null)
		{
			metricTiles = new List<WarScoreMetricTileScript>();
		}

		if (scores == null)
		{
			scores = new List<int>();
		}

        List<string> ignoreKeys = new List<string>();

        if (_scoreBreakdown != null)
			PopulateBreakdown(_matchWarScore, _scoreBreakdown);
		
		// Starts the display at zero so that RevealSequence counts up from there.
		val_TotalAmt.text = "0";
	}

	public IEnumerator RevealSequence()
	{
		// Example: scores of 100 and 250 count 0 to 100 and then 100 to 350; with a multiplier of
		// 1.5 the last step counts 350 to 525.
		int currentTotal = 0;
		for (int i = 0; i < metricTiles.Count; i++)
		{
			metricTiles[i].RevealTween.Play();

            yield return new WaitForSeconds(0.2f);

            yield return CountUpSequence(currentTotal, currentTotal + scores[i]);

			currentTotal += scores[i];
		}

		yield return new WaitForSeconds(0.1f);
        // A multiplier of 1 or less, including the starting 0, leaves the summed total as the
        // final value.
        if(scoreMultiplier > 1)
		{
			RevealMultiplierTween.Play();

			yield return new WaitForSeconds(0.6f);
			yield return CountUpSequence(currentTotal, Mathf.RoundToInt(currentTotal * scoreMultiplier));
		}

		yield return new WaitForSeconds(0.2f);

        yield break;
    }

	/// <summary>
	/// Moves the total label from startCount to endCount over half a second of frame time, rounding
	/// each interpolated value. For 100 to 350, pct is 0.5 after 0.25 seconds and the label shows
	/// 225. The last frame clamps pct to 1, so the label ends exactly on endCount. Equal start and
	/// end values still take the full half second.
	/// </summary>
	public IEnumerator CountUpSequence(int startCount, int endCount)
	{
		float pct = 0f;
		float animTime = .5f;
		float timePassed = 0f;

		while (pct < 1f)
		{
			timePassed += Time.deltaTime;
			pct = Mathf.Clamp01(timePassed / animTime);
			val_TotalAmt.text = Mathf.RoundToInt(Mathf.Lerp(startCount, endCount, pct)).ToString();
			yield return null;
		}
	}

	/// <summary>
	/// Walks the scoring metrics configured for the current faction feud's scoring ID and reads
	/// each metric's matching breakdown entry; only positive values produce a tile. Parameters
	/// other than the three handled here, and gem bonuses whose InValue is not 4 or 5, leave
	/// itemScore at 0 and add nothing.
	/// </summary>
	void PopulateBreakdown(int? warScore, Dictionary<string, object> warScoreBreakdown)
    {
        var factionFeud = Singleton<FactionFeudManager>.Instance.curFactionFeud;
        var scoringMetrics = DataManagerCore<FactionFeudScoringDataManager, FactionFeudScoringData>.Instance.getDataForScoringId(factionFeud.scoringID);

		// This local is separate from the field. It carries over between loop iterations and is
		// copied into the field only when it is larger.
		float scoreMultiplier = 0f;
        foreach (var scoreMetric in scoringMetrics)
        {
            int score = scoreMetric.OutValue;
            int itemScore = 0;
            string localizedName = string.Empty;

            switch (scoreMetric.Parameter)
            {
                case "FW_Damage":
                    if(warScoreBreakdown.ContainsKey("damage_score"))
					{
						int score_damage = TFUtils.LoadInt(warScoreBreakdown, "damage_score", 0);
            			// The shared score_multiplier entry is read only when this metric's own
            			// key is present, and only a positive value replaces the local multiplier.
            			float multiplier = TFUtils.LoadFloat(warScoreBreakdown, "score_multiplier", 0);
						
						if(score_damage > 0)
							itemScore = score_damage;

						if(multiplier > 0)
							scoreMultiplier = multiplier;
					}

                    // The name is set even when the breakdown has no damage entry, but it is shown
                    // only if a tile gets created.
                    localizedName = string.Format(LORNETIALocalization.Get("!!FF_BRAWL_INFO_SCORE_HEADER1"), scoreMetric.InValue.ToString());
                break;

                case "FW_DefeatOpponent":
                    if(warScoreBreakdown.ContainsKey("ss_defeat_score"))
					{
						int score_defeat = TFUtils.LoadInt(warScoreBreakdown, "ss_defeat_score", 0);
            			float multiplier = TFUtils.LoadFloat(warScoreBreakdown, "score_multiplier", 0);
						
						if(score_defeat > 0)
							itemScore = score_defeat;

						if(multiplier > 0)
							scoreMultiplier = multiplier;
					}
                    localizedName = LORNETIALocalization.Get("!!FF_BRAWL_INFO_SCORE_HEADER7");
                break;

                case "FW_GemMatchBonus":
                    switch (scoreMetric.InValue)
                    {
                        case 4:
                            if(warScoreBreakdown.ContainsKey("match_4_score"))
							{
								int score_gem = TFUtils.LoadInt(warScoreBreakdown, "match_4_score", 0);
								float multiplier = TFUtils.LoadFloat(warScoreBreakdown, "score_multiplier", 0);
						
								if(score_gem > 0)
									itemScore = score_gem;

								if(multiplier > 0)
									scoreMultiplier = multiplier;
							}
                            localizedName = LORNETIALocalization.Get("!!FF_BRAWL_INFO_SCORE_HEADER5");
                        break;

                        case 5:
                            if(warScoreBreakdown.ContainsKey("match_5_score"))
							{
								int score_gem = TFUtils.LoadInt(warScoreBreakdown, "match_5_score", 0);
								float multiplier = TFUtils.LoadFloat(warScoreBreakdown, "score_multiplier", 0);
						
								if(score_gem > 0)
									itemScore = score_gem;

								if(multiplier > 0)
									scoreMultiplier = multiplier;
							}
                            localizedName = LORNETIALocalization.Get("!!FF_BRAWL_INFO_SCORE_HEADER6");
                        break;
                    }

                    break;
            }

            // The tile and its score are added only when the prefab carries a
            // WarScoreMetricTileScript, which keeps metricTiles and scores aligned.
            if (itemScore > 0)
            {
                GameObject go = UnityExtensions.InstantiateAsChild(MetricGrid, WarScoreMetricTile_Prefab);
                go.SetActive(true);
                WarScoreMetricTileScript ps = go.GetComponent<WarScoreMetricTileScript>();
                if (ps != null)
                {
                    metricTiles.Add(ps);
                    ps.Populate(localizedName, itemScore);
					scores.Add(itemScore);
                }
            }

            if (scoreMultiplier > this.scoreMultiplier)
            {
                this.scoreMultiplier = scoreMultiplier;
            }

            // The label is rewritten for every metric, so it ends on the final maximum; for
            // example, 1.5 shows as x1.5.
            val_Multiplier.text = "x" + this.scoreMultiplier;
        }
    }
}
