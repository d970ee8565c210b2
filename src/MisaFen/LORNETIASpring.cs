/*
 * Simulates a damped spring on one float that settles at zero: each step adds (-pos·springConstant
 * − vel·springDampening)·dt to vel, then moves pos by the new vel.
 */
using UnityEngine;

namespace MisaFen {
public class LORNETIASpring : LORNETIAMotion1D
{
	protected float pos;
	protected float vel;
	public float springConstant = 55f;
	public float springDampening = 0.87f;

	public void AddForce(float f) {
		vel += f;
	}

	public override void Reset() {
		pos = 0f;
		vel = 0;
	}

	void FixedUpdate() {
		FixedUpdate(-1);
	}

	/// <summary>
	/// A negative deltaTime, which the parameterless FixedUpdate passes, falls back to
	/// Time.deltaTime.
	/// </summary>
	public void FixedUpdate(float deltaTime) {
		if(deltaTime < 0) deltaTime = Time.deltaTime;
		var globalForce = -pos * this.springConstant;
		var internalForce = -vel * this.springDampening;
		vel += (globalForce + internalForce) * deltaTime;
		pos += vel * deltaTime;
	}

	public override float GetPosition() {
		return pos;
	}

	public void SetPosition(float p) {
		pos = p;
	}
}
}
