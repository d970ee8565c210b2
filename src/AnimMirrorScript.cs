/*
 * Mirrors an animated rig left to right every frame after the Animator has posed it. Start records
 * each transform whose name contains "Puppet". Each LateUpdate, while mirrorXY is set, runs in two
 * passes. The first pass snapshots every tracked bone's local rotation (with an Euler offset
 * added), position and scale. The second pass gives each bone the snapshot of its counterpart,
 * found by swapping "_L_" and "_R_" in its name, then negates quaternion components and,
 * optionally, position axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimMirrorScript : MonoBehaviour
{
	[Serializable]
	public class MirrorOffestUnit
	{
		public string _name;
		public Vector3 _offset = Vector3.zero;
	}

	public bool mirrorXY = false;

	public bool mirrorPos;

	private bool mInitDone = false;

	public AnimMirrorScript.MirrorOffestUnit[] OffsetList;

	/// <summary>
	/// Position is multiplied by this axis only when mirrorPos is set. The default negates x.
	/// </summary>
	public Vector3 mirrorAxis = new Vector3(-1f, 1f, 1f);

	public Vector3 Offset = Vector3.one;

	private Transform mParent;

	/// <summary>
	/// Keys are filled once in Start. The values are overwritten with fresh snapshots on every
	/// mirrored frame.
	/// </summary>
	private Dictionary<Transform, AnimMirrorScript.InitialValueUnit> mInitialVals = new Dictionary<Transform, AnimMirrorScript.InitialValueUnit>();

	/// <summary>
	/// Each flip vector multiplies a rotation's x, y and z quaternion components and leaves w
	/// alone. For example, (-1,-1,1) turns (x,y,z,w) into (-x,-y,z,w). The named bones get their
	/// own vectors, and every other bone uses DefaultFlipAxis.
	/// </summary>
	public Vector3 FlipAxisForGlobal = new Vector3(-1f, -1f, 1f);

	public Vector3 FlipAxisForPuppet = new Vector3(-1f, -1f, 1f);

	public Vector3 FlipAxisForPelvis = new Vector3(-1f, -1f, 1f);

	public Vector3 DefaultFlipAxis = new Vector3(-1f, -1f, 1f);

	private void Start()
	{
		// Counterpart bones are later searched for by name under this Animator's object, not just
		// under this component.
		Animator componentInParent = base.GetComponentInParent<Animator>();
		this.mParent = componentInParent.transform;
		Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Transform transform = componentsInChildren[i];
			// This is a substring test, so any name containing "Puppet" counts, and inactive
			// transforms are included.
			if (transform.name.Contains("Puppet"))
			{
				AnimMirrorScript.InitialValueUnit initialValueUnit = new AnimMirrorScript.InitialValueUnit();
				this.mInitialVals.Add(transform, initialValueUnit);
			}
		}
		this.mInitDone = true;
	}

	/// <summary>
	/// Example: "Puppet_L_Arm" looks up "Puppet_R_Arm". A name with no tag, or a counterpart that
	/// can't be found, falls back to the bone itself. "_L_" is tested first, so a name containing
	/// both tags is treated as left. If the chosen transform isn't a tracked key, TryGetValue sets
	/// the result to null.
	/// </summary>
	private AnimMirrorScript.InitialValueUnit GetMirroredInitialValues(Transform _baseBone, bool _mirror = false)
	{
		Transform transform = _baseBone;
		if (_mirror)
		{
			string text = string.Empty;
			string text2 = string.Empty;
			if (_baseBone.name.Contains("_L_"))
			{
				text = "_L_";
				text2 = "_R_";
			}
			else if (_baseBone.name.Contains("_R_"))
			{
				text = "_R_";
				text2 = "_L_";
			}
			if (!string.IsNullOrEmpty(text))
			{
				string name = _baseBone.name.Replace(text, text2);
				GameObject gameObject = this.mParent.gameObject.FindInChildren(name);
				if (gameObject != null)
				{
					transform = gameObject.transform;
				}
			}
		}
		AnimMirrorScript.InitialValueUnit result = new AnimMirrorScript.InitialValueUnit();
		if (transform != null)
		{
			this.mInitialVals.TryGetValue(transform.transform, out result);
		}
		return result;
	}

	private void LateUpdate()
	{
		if (!this.mirrorXY)
		{
			return;
		}
		// A key snapshot lets the loop write entries back through the indexer while it runs.
		List<Transform> list = this.mInitialVals.Keys.ToList<Transform>();
		for (int j = 0; j < list.Count; j++)
		{
			Transform currentBone = list[j];
			AnimMirrorScript.MirrorOffestUnit mirrorOffestUnit = this.OffsetList.Find((AnimMirrorScript.MirrorOffestUnit match) => match._name == currentBone.name);
			// An exact name match in OffsetList wins. Otherwise the shared Offset, which defaults
			// to one degree on each axis, is used.
			Vector3 euler = (mirrorOffestUnit != null) ? mirrorOffestUnit._offset : this.Offset;
			AnimMirrorScript.InitialValueUnit initialValueUnit = this.mInitialVals[currentBone];
			initialValueUnit.rot = currentBone.localRotation * Quaternion.Euler(euler);
			initialValueUnit.pos = currentBone.localPosition;
			initialValueUnit.scr = currentBone.localScale;
			this.mInitialVals[currentBone] = initialValueUnit;
		}
		// Every snapshot is taken before any bone is written, so both sides of a left/right pair
		// read this frame's animated pose rather than one that was already mirrored.
		foreach (KeyValuePair<Transform, AnimMirrorScript.InitialValueUnit> keyValuePair in this.mInitialVals)
		{
			Transform key = keyValuePair.Key;
			AnimMirrorScript.InitialValueUnit mirroredInitialValues = this.GetMirroredInitialValues(key, true);
			key.localRotation = mirroredInitialValues.rot;
			Vector3 vector = this.DefaultFlipAxis;
			if (key.name == "Puppet_Global")
			{
				vector = this.FlipAxisForGlobal;
			}
			if (key.name == "Puppet")
			{
				vector = this.FlipAxisForPuppet;
			}
			if (key.name == "Puppet_Pelvis")
			{
				vector = this.FlipAxisForPelvis;
			}
			key.localRotation = new Quaternion(key.localRotation.x * vector.x, key.localRotation.y * vector.y, key.localRotation.z * vector.z, key.localRotation.w);
			if (this.mirrorPos)
			{
				Vector3 pos = mirroredInitialValues.pos;
				pos.x *= this.mirrorAxis.x;
				pos.y *= this.mirrorAxis.y;
				pos.z *= this.mirrorAxis.z;
				key.localPosition = pos;
			}
			Vector3 scr2 = mirroredInitialValues.scr;
			// Scale is copied from the counterpart without any flipping.
			key.localScale = scr2;
		}
	}

	public class InitialValueUnit
	{
		public Vector3 pos = Vector3.zero;

		public Quaternion rot = Quaternion.Euler(Vector3.one);

		public Vector3 scr = Vector3.one;
	}
}
