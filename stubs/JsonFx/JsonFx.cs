// Stand-in for the JsonFx library: the game only imports its namespaces (JsonFx.Json,
// JsonFx.Serialization, JsonFx.Serialization.Resolvers) and calls none of its members.
namespace JsonFx.Json
{
	/// <summary>
	/// Reads JSON text. No game file calls it; it is here so that `using JsonFx.Json;` compiles.
	/// </summary>
	public class JsonReader
	{
	}
}

namespace JsonFx.Serialization
{
	/// <summary>
	/// Settings for reading data. No game file uses them; here so that `using JsonFx.Serialization;` compiles.
	/// </summary>
	public class DataReaderSettings
	{
	}
}

namespace JsonFx.Serialization.Resolvers
{
	/// <summary>
	/// Maps members to names. No game file uses it; here so that `using JsonFx.Serialization.Resolvers;` compiles.
	/// </summary>
	public interface IResolverStrategy
	{
	}
}
