// The LORNETIA.UI namespace that PosterTileScript names. None of its types is used yet, so it is
// declared empty for its using directive to resolve.
namespace LORNETIA.UI.ScrollSystem { }
