/*
 * At start, hides each listed object on low-end devices and shows it on all others.
 */
using UnityEngine;
using MisaFen;

public class HideWrestlerMeshForLowRez : MonoBehaviour
{
    public GameObject[] MeshToHide;

    // Use this for initialization
    void Start()
    {
        foreach(GameObject obj in MeshToHide)
            obj.SetActive(!KFFLODManager.IsLowEndDevice());
    }
}
