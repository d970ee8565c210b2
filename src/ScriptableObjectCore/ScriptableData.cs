using UnityEngine;

namespace ScriptableObjectCore
{
	/// <summary>
	/// Base of the game's data assets that are kept as scriptable objects rather than blueprints.
	/// </summary>
	public abstract class ScriptableData : ScriptableObject
	{
	}
}
