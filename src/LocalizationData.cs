/*
 * Holds one localization entry's ID and XML string, filled from a loaded dictionary.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public class LocalizationData : LoadableData
{
    private string _XMLString;

    public LocalizationData() { }

    public string XMLString
    {
        get
        {
            return _XMLString;
        }
    }

    /// <summary>
    /// Reads both fields through TFUtils.LoadString instead of iterating the dictionary.
    /// </summary>
    public void PopulateOld(Dictionary<string, object> dict)
    {
        ID = TFUtils.LoadString(dict, "ID");
        _XMLString = TFUtils.LoadString(dict, "XMLString");
    }

    public override void Populate(Dictionary<string, object> dict)
    {
        foreach (KeyValuePair<string, object> kvp in dict)
        {
            // Null values become empty strings; keys other than ID and XMLString are ignored, and
            // absent keys leave the fields unchanged.
            string strValue = kvp.Value == null ? string.Empty : kvp.Value.ToString();
            switch (kvp.Key)
            {
                case "ID":
                    ID = strValue;
                    break;
                case "XMLString":
                    _XMLString = strValue;
                    break;
            }
        }
    }
}
