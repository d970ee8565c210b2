/*
 * Shows a debug grid of on-demand loose textures. Clicking populate first adds a tile for the
 * fixed dummy path. It then waits frame by frame until the asset bundle manager returns a
 * manifest, and adds a tile for every bundle whose name contains ODLPath. Clicking clear destroys
 * all tiles.
 */
using UnityEngine;
using System.Collections;
using MisaFen;
using UnityEngine.UI;

public class DebugODLScript : MonoBehaviour
{
    public GameObject   Tile;
    public string       ODLPath;
    public GameObject   tileParent;

    public AssetBundleManifest      manifest;
    public string       dummy = "UI/Misc/RBE_Logo";

    public void Start()
    {
    }

    public void OnClickPopulate()
    {
        if (string.IsNullOrEmpty(ODLPath))
        {
            return;
        }

        StartCoroutine(PopulateCo());
    }

    IEnumerator PopulateCo()
    {
        PopulateATile(dummy);

        // Once found, the manifest is kept in this field, so later runs skip the wait.
        while (manifest == null)
        {
            manifest = LORNETIAAssetBundleManager.Instance.GetODLManifest();
            yield return null;
        }

        PopulateTiles();
    }

    private void PopulateTiles()
    {
        var bundleNames = manifest.GetAllAssetBundles();
        foreach (var name in bundleNames)
        {
            if (!name.Contains(ODLPath))
            {
                continue;
            }

            // The folder prefix and the "_hirez" suffix are stripped. For example,
            // "ondemandloose/ui/icon_hirez" becomes "ui/icon" before it reaches the tile.
            string newName = name.Replace("ondemandloose/", string.Empty);
            newName = newName.Replace("_hirez", string.Empty);
            PopulateATile(newName);
        }
    }

    private void PopulateATile(string path)
    {
        GameObject go = tileParent.InstantiateAsChild(Tile);
        go.SetActive(true);

        var script = go.GetComponent<DebugODLTileScript>();
        script.Populate(path);
    }

    public void OnClickClear()
    {
        tileParent.transform.DestroyAllChildren();
    }
}
