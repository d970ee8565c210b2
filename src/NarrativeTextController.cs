using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the narrative log: the speaker's name and portrait, and the text.
/// </summary>
public class NarrativeTextController : MonoBehaviour
{
	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI BodyText;
	public Image Portrait;

	/// <summary>
	/// The portrait is the screen's sprite for the character in that state, when it has one.
	/// </summary>
	public void SetNamePortrait(NarrativeUIController screen, string characterName, CharacterState state)
	{
		if (NameText != null)
		{
			NameText.text = characterName;
		}
		Dictionary<CharacterState, Sprite> sprites;
		Sprite sprite;
		if (Portrait != null && characterName != null && screen.PortraitSprites.TryGetValue(characterName, out sprites) && sprites.TryGetValue(state, out sprite))
		{
			Portrait.sprite = sprite;
		}
	}

	public void SetText(string text)
	{
		if (BodyText != null)
		{
			BodyText.text = text;
		}
	}
}
