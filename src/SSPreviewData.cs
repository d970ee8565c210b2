using MisaFen;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Data structure used to house each unique websale preview.
/// </summary>
[Serializable]
public class SSPreviewData : LoadableData
{
    private string _WrestlerGroupID;
    private string _WeaponID;

    private DateTime _StartTime;
    private DateTime _EndTime;

    private String _SalesText1;
    private String _SalesText2;
    private String _SalesText3;

    private int _Stars;

    private string _SetID;
    private int _SetPriority;

    /// <summary>
    /// Instantiates a new instance of the <see cref="SSPreviewData"/> class.
    /// </summary>
    public SSPreviewData()
    {
    }

    /// <summary>
    /// Gets the wrestler group ID.
    /// </summary>
    /// <value>The wrestler group ID.</value>
    public string WrestlerGroupID
    {
        get
        {
            return (this._WrestlerGroupID);
        }
    }

    /// <summary>
    /// Gets the weapon ID.
    /// </summary>
    /// <value>The weapon ID.</value>
    public string WeaponID
    {
        get
        {
            return (this._WeaponID);
        }
    }

    public string SalesText1
    {
        get
        {
            return (this._SalesText1);
        }
    }

    public string SalesText2
    {
        get
        {
            return (this._SalesText2);
        }
    }

    public string SalesText3
    {
        get
        {
            return (this._SalesText3);
        }
    }

    /// <summary>
    /// Gets the start date.
    /// </summary>
    /// <value>The start date.</value>
    public DateTime StartTime
    {
        get
        {
            return (this._StartTime);
        }
    }

    /// <summary>
    /// Gets the end date.
    /// </summary>
    /// <value>The end date.</value>
    public DateTime EndTime
    {
        get
        {
            return (this._EndTime);
        }
    }

    public int Stars
    {
        get
        {
            return (this._Stars);
        }
    }

    /// <summary>
    /// Gets the set identifier.
    /// </summary>
    /// <value>The set identifier.</value>
    public string SetID
    {
        get
        {
            return (this._SetID);
        }
    }

    /// <summary>
    /// Gets the set priority.
    /// </summary>
    public int SetPriority
    {
        get
        {
            return (this._SetPriority);
        }
    }

    /// <summary>
    /// Gets the button text.
    /// </summary>
    /// <value>The button text.</value>
    public string ButtonText
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the deeplink URI.
    /// </summary>
    /// <value>The deeplink URI.</value>
    public string DeeplinkUri
    {
        get;
        private set;
    }

    /// <summary>
    /// Populates this instance from the specified dictionary.
    /// </summary>
    /// <param name="dict">A dictioanry continaing load values.</param>
    /// <inheritdoc cref="MisaFen.LoadableData.Populate(Dictionary{string, object})"/>
    public override void Populate(Dictionary<string, object> dict)
    {
        // Every string field falls back to an empty string, so the getters never return null for a
        // row that went through Populate.
        this.ID = TFUtils.LoadString(dict, "ID", string.Empty);
        this._WrestlerGroupID = TFUtils.LoadString(dict, "WrestlerGroupID", string.Empty);
        this._WeaponID = TFUtils.LoadString(dict, "WeaponID", string.Empty);

        this._SalesText1 = TFUtils.LoadString(dict, "SalesText1", string.Empty);
        this._SalesText2 = TFUtils.LoadString(dict, "SalesText2", string.Empty);
        this._SalesText3 = TFUtils.LoadString(dict, "SalesText3", string.Empty);

        this._Stars = TFUtils.LoadInt(dict, "Stars", 0);

        this._SetPriority = TFUtils.LoadInt(dict, "SetPriority", 0);
        // Rows without a SetID are grouped under "DefaultSet", so SetID is never empty unless the
        // data supplies an empty string.
        this._SetID = TFUtils.LoadString(dict, "SetID", "DefaultSet");

        String dateString = TFUtils.LoadString(dict, "StartTime", string.Empty);

        // Only a non-empty value is parsed; a missing or empty StartTime leaves the field at
        // default(DateTime), which is DateTime.MinValue.
        if (dateString != string.Empty)
        {
            // DateTime.Parse uses the invariant culture and throws on text it cannot read;
            // SpecifyKind only relabels the parsed clock time as UTC and does not convert it from
            // local time.
            this._StartTime = DateTime.SpecifyKind(DateTime.Parse(dateString, CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }

        dateString = TFUtils.LoadString(dict, "EndTime", string.Empty);

        // As with StartTime, an empty EndTime leaves the field at DateTime.MinValue rather than
        // treating the preview as open-ended.
        if (dateString != string.Empty)
        {
            this._EndTime = DateTime.SpecifyKind(DateTime.Parse(dateString, CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }

        this.ButtonText = TFUtils.LoadString(dict, "ButtonText", string.Empty);
        // The data key is "DeepLink" while the property is DeeplinkUri; renaming either side means
        // keeping the key string as it is.
        this.DeeplinkUri = TFUtils.LoadString(dict, "DeepLink", string.Empty);
    }
}
