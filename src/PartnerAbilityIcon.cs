/*
 * Holds a partner ability icon's slot and its all-players index, both set together by Init; Slot
 * stays -1 until Init runs.
 */
using MisaFen;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PartnerAbilityIcon : MonoBehaviour
{
	[NonSerialized]
	public int allPlayersIndex;

	[NonSerialized]
	public int Slot = -1;

	public PartnerAbilityIcon()
	{
	}

	public void Init(int slot, int allPlayersIndex)
	{
		this.Slot = slot;
		this.allPlayersIndex = allPlayersIndex;
	}
}
