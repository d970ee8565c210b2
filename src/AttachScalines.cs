/*
 * Once per component, instantiates the scan-line effect prefab as a child of attachRoot, or of its
 * own object if attachRoot is unset.
 */
using UnityEngine;

public class AttachScalines : MonoBehaviour
{
	public GameObject attachRoot;
	private bool isInit;

    private void Start()
	{
		if (attachRoot == null)
		{
			attachRoot = this.gameObject;
		}

		if (!isInit)
		{
			GameObject scaline = UIPrefabs.GetPrefab("frontEnd_scanLineEffect");

			if (scaline != null)
			{
				attachRoot.InstantiateAsChild(scaline);
			}

			isInit = true;
		}
	}
}
