/*
 * Serializable set of references for a PVP info panel showing league and player details.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PVPLabels
{
	public GameObject InfoGroup;

	public Image League;

	public LORNETIATextMeshProUGUI PlayerName;

	public LORNETIATextMeshProUGUI PlayerTalent;
}
