using UnityEngine;

/// <summary>
/// The random draws of the battle: list indexes, percent rolls and coin flips all go through here,
/// so every roll of a match comes from the engine's one random generator.
/// </summary>
public static class LORNETIARandom
{
	/// <summary>
	/// An index from 0 to count - 1; 0 when count is 0 or less. GetRandomIndex(100) &lt; chance
	/// is a roll that passes chance percent of the time.
	/// </summary>
	public static int GetRandomIndex(int count)
	{
		if (count <= 0)
		{
			return 0;
		}
		return Random.Range(0, count);
	}

	/// <summary>
	/// A value from 0 to 1.
	/// </summary>
	public static float GetValue()
	{
		return Random.Range(0f, 1f);
	}
}
