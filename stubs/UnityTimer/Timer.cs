// Stand-in for the UnityTimer library: the game imports its namespace but calls nothing in it, so
// only the Timer type's name stands here.
namespace UnityTimer
{
	public class Timer
	{
	}
}
