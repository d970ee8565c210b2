using JsonFx.Json;

// What kind of gem modifier should go on by default.  This will override all 
// exising gem modifiers.  Chosen gems will receive a default modifier.  NONE will
// reset the grid to original state.
public enum GemModifier {
    /// <summary>
    /// None is 0 and is therefore the default of any unset modifier field.
    /// </summary>
    None,
    Multiplier,
    Immobile,
    Reinforced,
    RandomColor,
    Directional_Horizontal,
    Directional_Vertical,
    Directional_Cross,
    Directional_X,
    Silenced,
    Injured,
    Blast,
    Charge,
    Strike,
    Block,
    Countdown,
    Trap,
    HealthSteal,
    Heal,
    Submission,
    Power
}
