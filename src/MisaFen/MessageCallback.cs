using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// Called when the server has answered an operation. success is false when any message of
	/// the answer carries a negative error code; dict is the first record of the answer.
	/// </summary>
	public delegate void MessageCallback(bool success, Dictionary<string, object> dict);
}
