/*
 * Bundles a shoot prefab, a hit prefab and flags for how the shot moves. FixPrefab replaces each
 * non-null prefab with the prefab manager's result, cast to GameObject.
 */
using UnityEngine;
using MisaFen;

public class ShootHitPackage : MonoBehaviour {
    public GameObject ShootPrefab;
    public bool ShouldShootFollowBone = false;
    public bool ShouldShootTravel = true;

    public GameObject HitPrefab;

    public void FixPrefab() {
        if(ShootPrefab != null) {
            ShootPrefab = LORNETIASingleton<LORNETIAPrefabManager>.Instance.FixPrefab(ShootPrefab, false) as GameObject;
        }

        if(HitPrefab != null) {
            HitPrefab = LORNETIASingleton<LORNETIAPrefabManager>.Instance.FixPrefab(HitPrefab, false) as GameObject;
        }
    }
}
