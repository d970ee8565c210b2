using System;
using System.Collections.Generic;
using System.Reflection;
using Ink.Runtime;
using UnityEngine;

/// <summary>
/// Plays one narrative's story a line at a time for the narrative screen. A line "Name: text" is
/// said by Name; a line without a speaker is action text. Texts are translated through
/// NarrativeUtil. Tags "focus:Name" focus a character on the stage; the tags of the line that a
/// choice leads to run once, through ExecuteLastChoiceTags.
/// </summary>
public class NarrativeEngine : MonoBehaviour
{
	public Story Story { get; private set; }

	public bool HasStarted { get; private set; }

	public bool HasFinished { get; private set; }

	public bool WaitingForChoice { get; private set; }

	public bool JustMadeChoice { get; set; }

	public bool IsActionText { get; private set; }

	public string CharacterName { get; private set; }

	public string LocalizedText { get; private set; }

	public List<string> LocalizedChoices { get; private set; }

	List<string> mLastChoiceTags = new List<string>();

	public void LoadNarrative(NarrativeScriptData data)
	{
		Story = new Story(data.InkText);
		HasStarted = false;
		HasFinished = false;
		WaitingForChoice = false;
		JustMadeChoice = false;
		CharacterName = string.Empty;
		LocalizedText = string.Empty;
		LocalizedChoices = new List<string>();
		mLastChoiceTags.Clear();
	}

	/// <summary>
	/// Sets each [InkOverride] field of target that the story has a variable for.
	/// </summary>
	public void ApplyInkOverrides(object target)
	{
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.IsDefined(typeof(InkOverrideAttribute), true) && Story.variablesState.Contains(field.Name))
			{
				field.SetValue(target, Convert.ChangeType(Story.variablesState[field.Name], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			}
		}
	}

	public bool StartNarrative()
	{
		HasStarted = true;
		return Continue();
	}

	/// <summary>
	/// Reads the next line; false when the story waits for a choice (WaitingForChoice) or has
	/// ended (HasFinished).
	/// </summary>
	public bool Continue()
	{
		if (Story.canContinue)
		{
			string line = Story.Continue().Trim();
			int colon = line.IndexOf(':');
			IsActionText = colon <= 0;
			CharacterName = IsActionText ? string.Empty : line.Substring(0, colon).Trim();
			string text = IsActionText ? line : line.Substring(colon + 1).Trim();
			LocalizedText = text.Length == 0 ? string.Empty : NarrativeUtil.GetLocalizedText(CharacterName, text);
			if (JustMadeChoice)
			{
				mLastChoiceTags = new List<string>(Story.currentTags);
			}
			return true;
		}
		List<Choice> choices = Story.currentChoices;
		if (choices.Count > 0)
		{
			WaitingForChoice = true;
			LocalizedChoices = choices.ConvertAll(c => NarrativeUtil.GetLocalizedText(string.Empty, c.text));
			return false;
		}
		HasFinished = true;
		return false;
	}

	public void ChooseOption(int index)
	{
		Story.ChooseChoiceIndex(index);
		WaitingForChoice = false;
		JustMadeChoice = true;
		LocalizedChoices = new List<string>();
	}

	public void ExecuteNarrativeTags()
	{
		if (!JustMadeChoice)
		{
			ExecuteTags(Story.currentTags);
		}
	}

	public void ExecuteLastChoiceTags()
	{
		List<string> tags = mLastChoiceTags;
		mLastChoiceTags = new List<string>();
		ExecuteTags(tags);
	}

	void ExecuteTags(List<string> tags)
	{
		foreach (string tag in tags)
		{
			string[] parts = tag.Split(new char[] { ':' }, 2);
			string value = parts.Length > 1 ? parts[1].Trim() : string.Empty;
			switch (parts[0].Trim().ToLower())
			{
			case "focus":
				NarrativeActors actors = GetComponentInChildren<NarrativeActors>();
				if (actors != null)
				{
					actors.FocusCharacter(value);
				}
				break;
			default:
				Debug.Log("Narrative tag: " + tag);
				break;
			}
		}
	}
}
