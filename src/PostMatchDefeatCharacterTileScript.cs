/*
 * Fills one defeated-wrestler tile by activating it, loading the wrestler's big portrait into the
 * image on demand and turning the blood splatter to a random angle.
 */
using DG.Tweening;
using MisaFen;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchDefeatCharacterTileScript : MonoBehaviour
{
	[SerializeField] public Image val_CharacterPortrait;
	[SerializeField] private Image bloodSplatter;
	[SerializeField] public UITweenController RevealDefeatTween;

	public void Populate(WrestlerItem _ci)
	{
		// A null wrestler leaves the tile as it was.
		if (_ci != null)
		{
			gameObject.SetActive(true);
			LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage(_ci.PortraitTextureBig, val_CharacterPortrait);
			// A random Z rotation between 0 and 360 degrees.
			bloodSplatter.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, UnityEngine.Random.RandomRange(0.0f, 360.0f)));
		}
	}
}
