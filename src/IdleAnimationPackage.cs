/*
 * Component holding six idle clips, two each for stand, corner and ground.
 */
using UnityEngine;

public class IdleAnimationPackage : MonoBehaviour
{
	//! Idle
	public AnimationClip
        Stand_A,
		Stand_B,
		Corner_A,
		Corner_B,
		Ground_A,
		Ground_B;
}
