// The namespace of the social platform's shared types that the store's video tile names; none of
// its types is used, so it is declared empty for its using directive to resolve.
namespace LORNETIASocialCommon
{
}
