// The DT namespaces that BoostController names. None of their types is used yet, so they are
// declared empty for its using directives to resolve.
namespace DT.Common { }
namespace DT.Controller { }
namespace DT.Dialog { }
namespace DT.Data.Enum { }
namespace DT.Data.Manager { }
namespace DT.Game.FactionFeud.Model { }
namespace DT.Game.Wrestling.Battle { }
namespace DT.Game.Wrestling.Data { }
namespace DT.Game.Wrestling.Data.Manager { }
namespace DT.Game.Wrestling.Data.Model { }
namespace DT.Server.Tournament { }
namespace DT.WP.Controller { }
