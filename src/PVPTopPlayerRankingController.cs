using MisaFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton holder for the top-player ranking panel's tweens, tile prefab and tile layout grid.
/// </summary>
public class PVPTopPlayerRankingController : Singleton<PVPTopPlayerRankingController>
{
    public UITweenController ShowTween;
    public UITweenController HideTween;
    public GameObject TilePrefab;
    public VerticalLayoutGroup TileGrid;

    public void Populate()
    {
    }
}
