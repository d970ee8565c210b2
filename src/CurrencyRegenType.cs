/// <summary>
/// Currency regeneration kinds; Delay is the zero default, not None.
/// </summary>
public enum CurrencyRegenType {
	Delay,
	None,
}
