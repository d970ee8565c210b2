/*
 * Holds editor-assigned prefab references for battle gem-match, blast, gem-add and gem-fly
 * effects, in high- and low-resolution variants.
 */
using UnityEngine;

public class BattleVFXContainerScript : MonoBehaviour
{
    public GameObject GemMatch_LowRezPrefab;

    public GameObject Blast_HiRezPrefab;
    public GameObject Blast_LowRezPrefab;

    public GameObject GemAdd_HiRezPrefab;
    public GameObject GemAdd_LowRezPrefab;

    public GameObject GemFly_HiRezPrefab;
    public GameObject GemFly_LowRezPrefab;
}
