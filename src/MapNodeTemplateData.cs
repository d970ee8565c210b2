/*
 * Populate reads only the template ID and the bundle name. Nodes are added later through AddNode.
 * LoadMapAssetBundleAsync runs LoadMapRoutine on the resource manager, which loads the bundle
 * once, caches it in mapAssetBundle and passes it to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The map of one league: its nodes by node ID ("Q1", "Q2", ...) in blueprint order, and the
/// asset bundle of its scenery, loaded on demand.
/// </summary>
public class MapNodeTemplateData : LoadableData
{
	public Dictionary<string, MapNodeClass> MapNodesAssignDict = new Dictionary<string, MapNodeClass>();
	public List<MapNodeClass> MapNodes = new List<MapNodeClass>();
	public string MapBundleName;
	public AssetBundle mapAssetBundle;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "MapTemplateID", string.Empty);
		MapBundleName = TFUtils.LoadString(dict, "MapBundle", string.Empty);
	}

	public void AddNode(MapNodeClass node)
	{
		MapNodes.Add(node);
		// A node ID added twice appears twice in MapNodes, while the dictionary keeps only the
		// later node.
		MapNodesAssignDict[node.NodeID] = node;
	}

	public Coroutine LoadMapAssetBundleAsync(Action<AssetBundle, object> callback = null, object param = null)
	{
		// The coroutine is started on LORNETIAResourceManager.Instance, so the caller needs no
		// MonoBehaviour of its own to run it.
		return LORNETIAResourceManager.Instance.StartCoroutine(LoadMapRoutine(callback, param));
	}

	IEnumerator LoadMapRoutine(Action<AssetBundle, object> callback, object param)
	{
		// The load runs only while nothing is cached and a name is set, so later calls reuse
		// mapAssetBundle. The name is lowercased before loading. The callback always runs, with
		// null when no name is set or the load gave no bundle.
		if (mapAssetBundle == null && !string.IsNullOrEmpty(MapBundleName))
		{
			yield return LORNETIAResourceManager.Instance.StartCoroutine(
				LORNETIAResourceManager.Instance.LoadAssetBundleCoroutine(false, MapBundleName.ToLower(), (bundle, p) => mapAssetBundle = bundle, null, true, false, AssetBundleType.Local));
		}
		if (callback != null)
		{
			callback(mapAssetBundle, param);
		}
	}
}
