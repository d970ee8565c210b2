using System.Collections;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The "+amount" that flies off after a reward: after a delay it shows the amount and, for a
/// currency, flies to the currency's place in the top menu, then it removes itself. A reward of
/// type None stays where it was made.
/// </summary>
public class MapExperienceController : MonoBehaviour
{
	public enum RewardType
	{
		None,
		HardCurrency,
		SoftCurrency
	}

	public LORNETIATextMeshProUGUI AmountText;
	public UITweenController ShowTween;
	// Seconds of the flight, and of the stay of a reward that doesn't fly.
	public float FlightTime = 0.75f;

	public RewardType Type { get; private set; }

	public void Populate(float delay, float amount, RewardType type, Vector3 targetPosition)
	{
		Type = type;
		if (AmountText != null)
		{
			AmountText.text = "+" + LORNETIALocalization.GetFormattedNumber((long)amount);
			AmountText.gameObject.SetActive(false);
		}
		StartCoroutine(Present(delay, targetPosition));
	}

	IEnumerator Present(float delay, Vector3 targetPosition)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (AmountText != null)
		{
			AmountText.gameObject.SetActive(true);
		}
		if (ShowTween != null)
		{
			ShowTween.Play();
		}
		Vector3 start = transform.position;
		float t = 0f;
		while (t < FlightTime)
		{
			t += Time.deltaTime;
			if (Type != RewardType.None)
			{
				transform.position = Vector3.Lerp(start, targetPosition, Mathf.Clamp01(t / FlightTime));
			}
			yield return null;
		}
		Destroy(gameObject);
	}
}
