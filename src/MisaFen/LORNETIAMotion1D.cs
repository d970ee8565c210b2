using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// A value that moves along one axis over time (a spring, a tween): it can be put back to rest
	/// and read.
	/// </summary>
	public abstract class LORNETIAMotion1D : MonoBehaviour
	{
		public abstract void Reset();

		public abstract float GetPosition();
	}
}
