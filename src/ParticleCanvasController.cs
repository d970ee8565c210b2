/*
 * Spawns VFX prefabs and moves them under the shared canvas instance, giving them the default
 * spawn point's depth and the canvas's layer. Awake caches the RectTransform before the base Awake
 * runs.
 */
using UnityEngine;

public class ParticleCanvasController : MisaFen.Singleton<ParticleCanvasController>
{
    public RectTransform rectTransform { get; private set; }

    public Transform VFXSpawnPoint;
    public Transform VFXSpawnPointAbility;

    public bool ForceDisableVFX;

    protected override void Awake()
    {
        rectTransform = (RectTransform)GetComponent(typeof(RectTransform));

        base.Awake();
    }

    public GameObject SpawnVFX(GameObject vfxPrefab, Transform spawnPoint = null)
    {
        if (spawnPoint == null)
        {
            spawnPoint = Instance.VFXSpawnPoint;
        }

        var vfxInstance = spawnPoint.transform.InstantiateAsChild(vfxPrefab);

        vfxInstance.transform.SetParent(Instance.transform);
        var vDiff = vfxInstance.transform.position;
        // The z value comes from the default spawn point even when another spawn point was passed,
        // so effects share one depth while x and y stay where they spawned.
        vDiff.z = Instance.VFXSpawnPoint.transform.position.z;
        vfxInstance.transform.position = vDiff;
        vfxInstance.ChangeLayer(Instance.gameObject.layer);
        vfxInstance.SetActive(!ForceDisableVFX);
        return vfxInstance;
    }
}
