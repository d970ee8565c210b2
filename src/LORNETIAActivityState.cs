// The namespace of the app's activity state (in front or in the background) that the store's video
// tile names; none of its types is used, so it is declared empty for its using directive to resolve.
namespace LORNETIAActivityState
{
}
