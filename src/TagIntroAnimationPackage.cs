/*
 * Component holding tag intro clips A and B, a camera clip and a P2 camera clip.
 */
using UnityEngine;

public class TagIntroAnimationPackage : MonoBehaviour
{
	public AnimationClip TagIntro_A, TagIntro_B;
	
	public AnimationClip TagIntro_Cam, TagIntro_Cam_P2;
}
