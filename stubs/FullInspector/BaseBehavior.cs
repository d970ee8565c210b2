// Stand-in for the Full Inspector editor plug-in: the game imports its two namespaces but calls
// nothing in them, so only a behaviour base and an internal utility name stand here.
using UnityEngine;

namespace FullInspector
{
	public class BaseBehavior : MonoBehaviour
	{
	}
}

namespace FullInspector.Internal
{
	public static class fiUtility
	{
	}
}
