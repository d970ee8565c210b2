// The Athena namespace that the post-match summaries name. None of its types is used yet, so it
// is declared empty for their using directives to resolve.
namespace Athena.Resources { }
