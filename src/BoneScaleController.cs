/*
 * Finds the named child bones once in Start, then every LateUpdate forces each one to a uniform
 * scale from its entry, overriding the animated scale.
 */
using System;
using UnityEngine;

[Serializable]
public class BoneList
{
  public string BoneName;
  public float Value;
}

public class BoneScaleController : MonoBehaviour
{
	public BoneList[] BoneList;
	private Transform[] BoneListArray;

	private void Start()
	{
		this.BoneListArray = new Transform[this.BoneList.Length];
		for (int i = 0; i < this.BoneList.Length; i++)
		{
			string BoneName = this.BoneList[i].BoneName;
			this.BoneListArray[i] = base.gameObject.FindInChildren(BoneName).transform;
		}
	}

	private void LateUpdate()
	{
		for (int i = 0; i < this.BoneList.Length; i++)
		{
			float value = this.BoneList[i].Value;
			this.BoneListArray[i].localScale = new Vector3(value, value, value);
		}
	}
}
