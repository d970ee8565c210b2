using System.IO;

public class StatusEffectDataManager : MisaFen.DataManager<StatusEffectDataManager, StatusEffectData>
{
    /// <summary>
    /// Builds the actual path to the asset.
    /// </summary>
    /// <returns>Returns the path.</returns>
    protected override string BuildFilePath()
    {
        // Catalogue file read by the DataManager base, relative to its content root.
        return Path.Combine("Blueprints", "db_StatusEffects.json");
    }
}
