/// <summary>
/// Point methods: primary or bonus, Primary being the default.
/// </summary>
public enum RBEPointMethodType {
    Primary,
    Bonus
}
