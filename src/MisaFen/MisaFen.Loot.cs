// The MisaFen.Loot namespace that BattleSuperstarInfoPopupController names. None of its types is
// used yet, so it is declared empty for its using directive to resolve.
namespace MisaFen.Loot { }
