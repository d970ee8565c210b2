using UnityEngine;
using MisaFen;
using System;

/// <summary>
/// The character clip of one move and, where the move has one, its camera clip.
/// </summary>
[Serializable]
public class SingleAnimationSet 
{
	public AnimationClip Char;
	public AnimationClip Cam;
}
