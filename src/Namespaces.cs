// Namespaces that files name in using directives without using anything in them; each holds one
// empty type so that the namespace exists.

namespace MisaFen.Internal
{
	public static class InternalNamespace
	{
	}
}

namespace MisaFen.Localization
{
	public static class LocalizationNamespace
	{
	}
}

namespace MisaFen.LORNETIAAssetManagerEditor
{
	public static class AssetManagerEditorNamespace
	{
	}
}

namespace TFUtilities
{
	public static class TFUtilitiesNamespace
	{
	}
}
