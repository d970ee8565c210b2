// The Battle namespace that UITabManager names. None of its types is used yet, so it is
// declared empty for its using directive to resolve.
namespace Battle.Hud { }
