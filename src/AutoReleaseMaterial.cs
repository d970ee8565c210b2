/*
 * Destroys the renderer materials on an object when it is destroyed; a root instance first adds
 * non-root copies to every renderer and particle-system object beneath it, inactive ones included.
 */
using UnityEngine;

public class AutoReleaseMaterial : MonoBehaviour
{
	[System.NonSerialized]
	public bool IsRoot = true;
	void Start()
	{
		if (IsRoot)
		{
			var rds = GetComponentsInChildren<Renderer>(true);
			foreach(var rd in rds)
			{
				// IsRoot false makes the added copy's own Start skip this loop, so the spread
				// happens once.
				rd.gameObject.AddComponent<AutoReleaseMaterial>().IsRoot = false;
			}
			var pss = GetComponentsInChildren<ParticleSystem>(true);
			foreach(var ps in pss)
			{
				ps.gameObject.AddComponent<AutoReleaseMaterial>().IsRoot = false;
			}
		}
	}
	void OnDestroy()
	{
		var rd = GetComponent<Renderer>();
		if( rd != null )
		{
			if(rd.materials != null)
			{
				foreach(var mat in rd.materials)
				{
					DestroyImmediate(mat);
				}
			}
		}
	}
}
