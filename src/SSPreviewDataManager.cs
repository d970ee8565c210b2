using MisaFen;
using System.IO;

public class SSPreviewDataManager : DataManager<SSPreviewDataManager, SSPreviewData>
{
    /// <summary>
    /// Builds the actual path to the asset.
    /// </summary>
    /// <returns>Returns the path.</returns>
    protected override string BuildFilePath()
    {
        // Catalogue file read by the DataManager base; the path is relative and joined with the
        // platform separator.
        return Path.Combine("Blueprints", "db_SSPreview.json");
    }
}
