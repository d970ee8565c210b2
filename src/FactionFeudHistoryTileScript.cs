/*
 * Scene references for a feud history tile: phase and result roots, a time-remaining label, and
 * two faction tiles.
 */
using MisaFen;
using TMPro;
using UnityEngine;

public class FactionFeudHistoryTileScript : MonoBehaviour
{
    public GameObject CurrentRoot;
    public GameObject PastRoot;
    public GameObject VictoryRoot;
    public GameObject DefeatRoot;
    private bool mIsMyself;

    public LORNETIATextMeshProUGUI val_CurrentFeudTimeRemaining;

    public FactionFeudFactionTileScript playerFactionTile;
    public FactionFeudFactionTileScript opponentFactionTile;
}
