/*
 * Chat channels in declared order: Global is 0, Alliance 1 and FFeud 2.
 */
namespace Multiplayer
{
	public enum ChatChannel
	{
		Global,
		Alliance,
		FFeud
	}
}
