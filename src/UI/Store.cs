// The namespace of the store screens that the resurrection popup names; none of its types is used,
// so it is declared empty for the using directive to resolve.
namespace UI.Store
{
}
