using UnityEngine;
using MisaFen;

/// <summary>
/// A trainer skill as a superstar's trainer list shows it: the trainer row and the buff it gives,
/// and whether the superstar's talent has reached it.
/// </summary>
public class TrainerBuffs
{
	public TrainerData trainer;
	public BuffData buff;
	public bool active;
}
