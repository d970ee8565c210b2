using System;
using System.Collections.Generic;
using System.Reflection;
using MisaFen;
using UnityEngine;

/// <summary>
/// A tutorial step that starts by itself when its conditions hold on one of its screens. Built
/// from the state's Condition ("home;Check_PlayerLevel|5;Repeat": the screens, then the
/// conditions, each a Check_ method of TutorialModuleController with its arguments) and its
/// Dependency (blocks that make it unneeded, and conditions that do).
/// </summary>
public class TutorialModuleData
{
	public enum CharacterStateType
	{
		Owned,
		Team,
		Current
	}

	/// <summary>
	/// Separates a condition's name from its arguments, and the screens of a location.
	/// </summary>
	public const char Separator = '|';

	private const string CONDITION_PREFIX = "Check_";

	public TutorialState State;
	public string Location = string.Empty;
	public bool Repeat;
	public List<string> Conditions = new List<string>();
	public List<string> Dependencies = new List<string>();
	public List<string> DependencyConditions = new List<string>();
	public List<TutorialSimpleIndicatorObject> GameObjesToDestroy;

	public TutorialModuleData(TutorialState state)
	{
		State = state;
		foreach (string part in Split(state.Condition))
		{
			if (part.StartsWith(CONDITION_PREFIX))
				Conditions.Add(part);
			else if (part == "Repeat")
				Repeat = true;
			else
				Location = string.IsNullOrEmpty(Location) ? part : Location + Separator + part;
		}
		foreach (string part in Split(state.Dependency))
		{
			if (part.StartsWith(CONDITION_PREFIX))
				DependencyConditions.Add(part);
			else
				Dependencies.Add(part);
		}
	}

	private static List<string> Split(string text)
	{
		List<string> parts = new List<string>();
		if (string.IsNullOrEmpty(text))
			return parts;
		foreach (string part in text.Split(';'))
		{
			if (!string.IsNullOrEmpty(part.Trim()))
				parts.Add(part.Trim());
		}
		return parts;
	}

	/// <summary>
	/// True when there is at least one condition and every one holds. Each is run as the static
	/// TutorialModuleController method of its name, given the whole condition text; an unknown
	/// name does not hold.
	/// </summary>
	public bool CheckTrigger(List<string> conditions)
	{
		if (conditions == null || conditions.Count == 0)
			return false;
		foreach (string condition in conditions)
		{
			string name = condition.Split(Separator)[0].Trim();
			MethodInfo method = typeof(TutorialModuleController).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
			if (method == null || method.ReturnType != typeof(bool) || !(bool)method.Invoke(null, new object[] { condition }))
				return false;
		}
		return true;
	}
}
