/*
 * Each time it is enabled on a low-end device, deactivates the listed objects, or destroys them
 * when ShouldDestroy is set.
 */
using UnityEngine;
using MisaFen;

public class HideLowrezObjectScript : MonoBehaviour
{
    public GameObject[] ObjectsToHide;
    public bool ShouldDestroy;

	private void OnEnable()
	{
		if(KFFLODManager.IsLowEndDevice())
		{
			for( int i = 0; i < ObjectsToHide.Length; i++)
			{
				if (ObjectsToHide[i] != null)
				{
				    if (ShouldDestroy)
				    {
                        GameObject temp = ObjectsToHide[i];
			             Destroy(temp);
                        // Clearing the slot makes later enables skip the destroyed object.
                        ObjectsToHide[i] = null;
				    }
				    else
				    {
					    ObjectsToHide[i].SetActive(false);
				    }
                }
			}
		}
	}
}
