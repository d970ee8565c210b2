// Stand-in for the engine's Bounds: an axis-aligned box, with the members the game calls.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		// Grows this box to hold other as well.
		public void Encapsulate(Bounds other)
		{
			Vector3 half = size / 2f;
			Vector3 otherHalf = other.size / 2f;
			Vector3 min = Min(center - half, other.center - otherHalf);
			Vector3 max = Max(center + half, other.center + otherHalf);
			center = (min + max) / 2f;
			size = max - min;
		}

		static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
		}

		static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
		}
	}
}
