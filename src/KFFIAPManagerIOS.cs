/// <summary>
/// App Store manager. This build has no App Store, so it answers like the base class.
/// </summary>
public class KFFIAPManagerIOS : KFFIAPManager
{
}
