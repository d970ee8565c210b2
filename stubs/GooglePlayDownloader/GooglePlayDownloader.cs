// Stand-in for the Google Play OBB downloader plug-in, which carries the app's licence public key.
// None is set on this machine, so no purchase signature checks out: a purchase is never paid.
public static class GooglePlayDownloader
{
	public const string GOOGLEPLAY_PUBLIC_KEY = "";
}
