// The MisaFen.LORNETIAAnalytics namespace that PlayerState names. None of its types is used yet,
// so it is declared empty for its using directive to resolve.
namespace MisaFen.LORNETIAAnalytics { }
