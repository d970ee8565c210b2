using UnityEngine;
using MisaFen;

/// <summary>
/// One star of a superstar's rarity row on the fuse-up button. The hub only holds the tiles; they
/// show as the prefab sets them.
/// </summary>
public class RarityStarTileScript : MonoBehaviour
{
}
