using UnityEngine;
using UnityEngine.UI;
using MisaFen;

/// <summary>
/// Helpers of the screens before a match.
/// </summary>
public static class PreMatchUtils
{
	/// <summary>
	/// The mode of the match being prepared (PVE, PVP, fight card or faction feud).
	/// </summary>
	public static MatchMode GetGameMode()
	{
		return Singleton<PlayerInfoScript>.Instance.StateData.GetMatchMode();
	}

	/// <summary>
	/// Shows the parts of a quest slot's requirement, one an image: a gem class ("Red") as its
	/// class icon, a number as that rarity's star. Images past the parts are hidden.
	/// </summary>
	public static void SetQuestRequirements(string[] requirements, Image[] images)
	{
		if (images == null)
		{
			return;
		}
		for (int i = 0; i < images.Length; i++)
		{
			if (images[i] == null)
			{
				continue;
			}
			Sprite sprite = null;
			if (requirements != null && i < requirements.Length)
			{
				int rarity;
				if (int.TryParse(requirements[i], out rarity))
				{
					sprite = Singleton<SharedSpritesHolder>.Instance.GetRarityStarSprite(rarity);
				}
				else if (System.Enum.IsDefined(typeof(GemType), requirements[i]))
				{
					sprite = Singleton<SharedSpritesHolder>.Instance.GetClassIcon((GemType)System.Enum.Parse(typeof(GemType), requirements[i]));
				}
			}
			images[i].sprite = sprite;
			images[i].gameObject.SetActive(sprite != null);
		}
	}
}
