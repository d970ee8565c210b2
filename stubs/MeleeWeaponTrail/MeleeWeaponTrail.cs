// Stand-in for the melee weapon trail plug-in: a component under a fighter's weapon that, between
// TrailStart and TrailEnd, keeps the positions its transform passes through as the trail's points.
// Each point lasts lifeTime seconds, so the trail fades out after it ends. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public float lifeTime = 0.5f;

	readonly List<KeyValuePair<float, Vector3>> points = new List<KeyValuePair<float, Vector3>>();

	public bool Emit { get; private set; }

	// The one who swings the weapon, as TrailStart was given it.
	public Component Owner { get; private set; }

	public int PointCount
	{
		get { return points.Count; }
	}

	public void TrailStart(Component owner)
	{
		Owner = owner;
		Emit = true;
	}

	public void TrailEnd()
	{
		Emit = false;
	}

	void Update()
	{
		if (Emit)
		{
			points.Add(new KeyValuePair<float, Vector3>(Time.time, transform.position));
		}
		points.RemoveAll(p => Time.time - p.Key > lifeTime);
	}
}
