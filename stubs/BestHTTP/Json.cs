// Stand-in for BestHTTP's JSON class: the game names BestHTTP.JSON.Json only as a type argument
// (the BoostMatrix alias) and calls none of its members.
namespace BestHTTP.JSON
{
	/// <summary>
	/// A JSON value holder, named by the game's BoostMatrix alias and otherwise unused.
	/// </summary>
	public class Json
	{
	}
}
