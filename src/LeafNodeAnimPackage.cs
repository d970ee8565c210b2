/*
 * Animation package holding five leaf node clips; Awake does nothing.
 */
using UnityEngine;
using MisaFen;

public class LeafNodeAnimPackage : AnimationPackage
{
	[Header("---v2---")]
	public AnimationClip LeafNode_1, LeafNode_2, LeafNode_3, LeafNode_4, LeafNode_5;

	public void Awake()
	{
	}
}
