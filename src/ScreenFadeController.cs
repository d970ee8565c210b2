/// <summary>
/// The black fade over the whole game, used between scenes.
/// </summary>
public class ScreenFadeController : ScreenFadeBase<ScreenFadeController>
{
}
