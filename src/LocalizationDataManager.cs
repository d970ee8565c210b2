/*
 * Loads LocalizationData entries from the Blueprints localization JSON and calls
 * Language.ReloadLanguage in PostLoad.
 */
using System.IO;
using MisaFen;
using UnityEngine;

public class LocalizationDataManager : DataManager<LocalizationDataManager, LocalizationData>
{
    public LocalizationDataManager()
    {

    }

    protected override string BuildFilePath()
    {
        // Path.Combine uses the platform's directory separator.
        return Path.Combine("Blueprints", "db_Localization.json");
    }

    protected override void PostLoad()
    {
        Language.ReloadLanguage();
    }
}
