// The WarpPrime namespaces that BoostController names. None of their types is used yet, so they
// are declared empty for its using directives to resolve.
namespace WarpPrime.UI { }
namespace WarpPrime.UI.Battle { }
