// The namespace the game state data names for its serializable types; it holds none of its own.
namespace LORNETIASerializable
{
}
