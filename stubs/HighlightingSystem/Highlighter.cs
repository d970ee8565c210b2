// Stand-in for the Highlighting System plug-in: the game imports its namespace but calls nothing in
// it, so only its highlighter component stands here, with no outline drawn.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
	}
}
