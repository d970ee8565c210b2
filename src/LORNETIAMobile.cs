// The namespace of the mobile platform's helpers that the gacha screens name; none of its types is
// used, so it is declared empty for their using directives to resolve.
namespace LORNETIAMobile
{
}
