/// <summary>
/// The black fade over the wrestler's 3D view in the superstar hub, hiding model and camera swaps.
/// </summary>
public class WrestlerScreenFadeController : ScreenFadeBase<WrestlerScreenFadeController>
{
}
