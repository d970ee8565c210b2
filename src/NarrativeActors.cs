using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The characters on a narrative's stage, one child object each, named after the character; the
/// speaking one is focused: its "Focus" child shows and the others' hide.
/// </summary>
public class NarrativeActors : MonoBehaviour
{
	public string FocusedCharacter { get; private set; }

	public void FocusCharacter(string characterName)
	{
		FocusedCharacter = characterName;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform actor = transform.GetChild(i);
			Transform focus = actor.Find("Focus");
			if (focus != null)
			{
				focus.gameObject.SetActive(string.Equals(actor.name, characterName, StringComparison.OrdinalIgnoreCase));
			}
		}
	}
}
