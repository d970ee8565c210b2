// The TFTournaments namespace that RosterCustomizeController names. None of its types is used
// yet, so it is declared empty for its using directive to resolve.
namespace TFTournaments { }
