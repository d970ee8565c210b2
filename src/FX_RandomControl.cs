using UnityEngine;
using MisaFen;

/// <summary>
/// Shows the glimmer effect of a tile now and then: after a random wait between MinDelay and
/// MaxDelay seconds it shows the glimmer for ShowTime seconds. ForceDisableGlimmer keeps it hidden.
/// </summary>
public class FX_RandomControl : MonoBehaviour
{
	public GameObject Glimmer;
	public float MinDelay = 2f;
	public float MaxDelay = 6f;
	public float ShowTime = 1f;

	public bool ForceDisableGlimmer;

	float mTimer;

	void OnEnable()
	{
		mTimer = Random.Range(MinDelay, MaxDelay);
	}

	void Update()
	{
		if (Glimmer == null)
		{
			return;
		}
		if (ForceDisableGlimmer)
		{
			Glimmer.SetActive(false);
			return;
		}
		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			bool show = !Glimmer.activeSelf;
			Glimmer.SetActive(show);
			mTimer = show ? ShowTime : Random.Range(MinDelay, MaxDelay);
		}
	}
}
