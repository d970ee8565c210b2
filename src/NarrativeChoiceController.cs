using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The buttons of a narrative choice: the prefab's buttons take the choices in order, and more are
/// made when it has too few. A tap hands the choice's index and button on, once.
/// </summary>
public class NarrativeChoiceController : MonoBehaviour
{
	public List<Button> Buttons = new List<Button>();

	int mCount;
	bool mChosen;

	public void AddChoice(string text, Action<int, Button> onChosen)
	{
		int index = mCount++;
		Button button;
		if (index < Buttons.Count)
		{
			button = Buttons[index];
		}
		else
		{
			GameObject go = new GameObject("Choice" + index);
			go.transform.SetParent(transform, false);
			go.AddComponent<LORNETIATextMeshProUGUI>();
			button = go.AddComponent<Button>();
			Buttons.Add(button);
		}
		LORNETIATextMeshProUGUI label = button.GetComponentInChildren<LORNETIATextMeshProUGUI>();
		if (label != null)
		{
			label.text = text;
		}
		button.onClick.AddListener(() =>
		{
			if (!mChosen)
			{
				mChosen = true;
				onChosen(index, button);
			}
		});
	}
}
