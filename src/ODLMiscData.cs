/*
 * Loads records from Blueprints/db_ODLMisc.json, each holding an ID and a texture path under UI/.
 * GetODLPath looks up the path by ID and returns an empty string when no record matches.
 */
using UnityEngine;
using MisaFen;
using System.Collections.Generic;
using System.IO;

public class ODLMiscData : LoadableData
{
    public string TexturePath
    {
        get;
        set;
    }
    public override void Populate(Dictionary<string, System.Object> dict)
    {


        ID = TFUtils.LoadLocalizedString(dict, "ID", string.Empty);

        // A missing ODLTexturePath entry leaves just "UI/".
        TexturePath = "UI/" + TFUtils.LoadLocalizedString(dict, "ODLTexturePath", string.Empty);
    }
}

public class ODLMiscDataManager : DataManager<ODLMiscDataManager, ODLMiscData>
{
    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_ODLMisc.json"); ;

    }

    public string GetODLPath(string id)
    {
        ODLMiscData d = GetData(id);

        if (d!=null)
            return d.TexturePath;

        return string.Empty;
    }
}
