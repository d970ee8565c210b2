/// <summary>
/// Link categories; NoLink is last, so default is Era.
/// </summary>
public enum SSLinkCategory {
    Era,
    Shatter,
    NoLink
}
