/// <summary>
/// Override controller targets: character or camera, Character being default.
/// </summary>
public enum OverrideControllerType
{
    Character,
    Cam,
}
