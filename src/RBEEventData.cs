/*
 * Describes one RBE event's display, timing and scoring setup, filled from a blueprint row by
 * either of two paths. Populate walks the row's keys and stores raw strings, while PopulateOld
 * reads fixed keys through TFUtils with localized names. Both prefix image names with "UI/RBE/",
 * resolve the point method group and segment data through their managers, and read times as UTC.
 * IsActive and IsRegistered are public fields, and EndTime can be set after loading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MisaFen;

public class RBEEventData : LoadableData
{
    private RBEEventType _EventType;        //Designate what format this RBE event is
    private string _EventName;              //Name of the RBE Event
    private RBEPointMethodGroupData _PointMethodGroup;       // Reference to the full point methods group that this event uses
    private RBESegmentData _SegmentData;    //Pointer to all the reset segments and times for this event
    private string _Description;            //Subtitle of what the event is
    private string _EventIcon;              //Graphic asset for event icon on title page
    private string _EventMarqueeText;       //Text appearing across the marquee during the event
    private string _EventHubBannerTexture;  //The is the banner that shows up when you enter the Event Hub screen
    private string _EventSidebarIcon;       //icon to show when we are in PVP game and to see the status of the event
    private string _EventCarouselID;        //ID of the event carousel that will play in the event hub for this event
    private string _EventTutorialBlockID;   //matches to a tutorial block in FTUEDataManager (or empty for no tutorial)
    private int _EventListPriority;          //Which RBE event to show first when you're in multiple events
    public DateTime _StartTime;              //Event Start Time in GMT
    public DateTime _EndTime;                //Event End Time in GMT
    public bool IsActive;                   //Flag for whether an event is currently available/active
    public bool IsRegistered;               //Flag for whether user is registered for event

    // Getters/Setters
    public RBEEventType EventType { get { return _EventType; } }
    public string EventName { get { return _EventName; } }
    public RBEPointMethodGroupData PointMethodGroup { get { return _PointMethodGroup; } }
    public RBESegmentData SegmentData { get { return _SegmentData; } }
    public string Description { get { return _Description; } }
    public string EventIcon { get { return _EventIcon; } }
    public string EventMarqueeText { get { return _EventMarqueeText; } }
    public string EventHubBannerTexture { get { return _EventHubBannerTexture; } }
    public string EventSidebarIcon { get { return _EventSidebarIcon; } }
    public DateTime StartTime { get { return _StartTime; } }
    /// <summary>
    /// The only property with a setter, so other code can move the end after loading.
    /// </summary>
    public DateTime EndTime 
    { 
        get 
        { 
            return _EndTime;
        } 
        set 
        {
            _EndTime = value;
        }
    }
    public string EventCarouselID { get { return _EventCarouselID; } }
    public string EventTutorialBlockID { get { return _EventTutorialBlockID; } }
    public int ListPriority { get { return _EventListPriority; } }

    public void PopulateOld(Dictionary<string, object> dict)
    {
        // Every lookup has a default, so missing keys leave empty strings. Name, description and
        // marquee text go through localization here but stay raw in Populate.
        this.ID = TFUtils.LoadString(dict, "EventID", string.Empty);
        this._EventName = TFUtils.LoadLocalizedString(dict, "EventName", string.Empty);
        this._Description = TFUtils.LoadLocalizedString(dict, "EventDescription", string.Empty);
        // The prefix is added even when the key is missing, leaving just "UI/RBE/".
        this._EventIcon = "UI/RBE/" + TFUtils.LoadString(dict, "EventIcon", string.Empty);
        this._EventMarqueeText = TFUtils.LoadLocalizedString(dict, "EventMarqueeText", string.Empty);
        this._EventHubBannerTexture = "UI/RBE/" + TFUtils.LoadString(dict, "EventHubBannerTexture", string.Empty);
        this._EventSidebarIcon = "UI/RBE/" + TFUtils.LoadString(dict, "EventSidebarIcon", string.Empty);
        this._EventCarouselID = TFUtils.LoadString(dict, "CarouselID", string.Empty);
        this._EventTutorialBlockID = TFUtils.LoadString(dict, "FTUEBlockID", string.Empty);
        // A missing ListPriority becomes int.MaxValue, and a missing active flag becomes true.
        this._EventListPriority = TFUtils.LoadInt(dict, "ListPriority", int.MaxValue);
        this.IsActive = TFUtils.LoadBool(dict, "active", true);

        string pointMethodGroup = TFUtils.LoadString(dict, "PointMethodGroup", string.Empty);
        if (pointMethodGroup != null)
        {
            this._PointMethodGroup = DataManagerCore<RBEPointMethodGroupDataManager, RBEPointMethodGroupData>.Instance.GetData(pointMethodGroup, true);
        }

        string eventType = TFUtils.LoadString(dict, "EventType", string.Empty);
        // An EventType that is empty or names no RBEEventType member makes Enum.Parse throw. The
        // exception is swallowed, so the field keeps its current value.
        try
        {
            this._EventType = (RBEEventType)System.Enum.Parse(typeof(RBEEventType), eventType);
        }
        catch
        {
        }

        string segmentGroup = TFUtils.LoadString(dict,"RBESegmentGroup", string.Empty);
        if(segmentGroup != null)
        {
            this._SegmentData = DataManagerCore<RBESegmentDataManager, RBESegmentData>.Instance.GetData(segmentGroup, true);
        }

        // Times are parsed with the invariant culture and marked UTC without conversion, and a
        // missing time gives the default DateTime. A non-empty string that DateTime.Parse rejects
        // throws out of this method.
        string timeStr = TFUtils.LoadString(dict, "StartTime", string.Empty);
        if (timeStr != string.Empty)
        {
            this._StartTime = DateTime.SpecifyKind(DateTime.Parse(timeStr, CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }
        else
        {
            this._StartTime = new DateTime();
        }

        timeStr = TFUtils.LoadString(dict, "EndTime", string.Empty);
        if (timeStr != string.Empty)
        {
            this._EndTime = DateTime.SpecifyKind(DateTime.Parse(timeStr, CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }
        else
        {
            this._EndTime = new DateTime();
        }
    }

    override public void Populate(Dictionary<string, object> dict)
    {
        // These defaults are set before the loop, so rows without these keys keep them; fields the
        // row never mentions keep whatever they held.
        this.IsActive = true;
        this._EventListPriority = int.MaxValue;            

        foreach (KeyValuePair<string, object> kvp in dict)
        {
            // Null values become empty strings, so every case below sees a string. ListPriority
            // and active hand their usual defaults to TFUtils.
            string value = (kvp.Value == null ? string.Empty : kvp.Value.ToString());
            switch (kvp.Key)
            {
                case "EventID":                 ID = value;                                         break;
                case "EventName":               _EventName = value;                                 break;
                case "EventDescription":        _Description = value;                               break;
                // Image names get the same "UI/RBE/" prefix as in PopulateOld.
                case "EventIcon":               _EventIcon = "UI/RBE/" + value;                     break;
                case "EventMarqueeText":        _EventMarqueeText = value;                          break;
                case "EventHubBannerTexture":   _EventHubBannerTexture = "UI/RBE/" + value;         break;
                case "EventSidebarIcon":        _EventSidebarIcon = "UI/RBE/" + value;              break;
                case "CarouselID":              _EventCarouselID = value;                           break;
                case "FTUEBlockID":             _EventTutorialBlockID = value;                      break;
                case "ListPriority":            _EventListPriority = TFUtils.GetIntValue(value, int.MaxValue);  break;
                case "active":                  IsActive = TFUtils.GetBoolValue(value, true);       break;
                case "PointMethodGroup":
                    if (value != null)
                    {
                        _PointMethodGroup = this.GetData<RBEPointMethodGroupDataManager, RBEPointMethodGroupData>(value);
                    }
                    break;
                case "EventType":
                    // Parse failures are swallowed, so an unknown or empty type keeps the earlier
                    // value; Enum.Parse is case-sensitive in this form.
                    try
                    {
                        if (value != null)
                        {
                            _EventType = (RBEEventType)Enum.Parse(typeof(RBEEventType), value);
                        }
                    }
                    catch
                    {

                    }
                    break;
                case "RBESegmentGroup":
                    if (value != null)
                    {
                        _SegmentData = this.GetData<RBESegmentDataManager, RBESegmentData>(value);
                    }
                    break;
                case "StartTime":
                    // Follows the same rule as PopulateOld: an empty value gives the default
                    // DateTime, anything else is parsed invariantly and marked UTC, and
                    // unparseable text throws.
                    if (value != string.Empty)
                    {
                        this._StartTime = DateTime.SpecifyKind(DateTime.Parse(value, CultureInfo.InvariantCulture), DateTimeKind.Utc);
                    }
                    else
                    {
                        this._StartTime = new DateTime();
                    }
                    break;
                case "EndTime":
                    if (value != string.Empty)
                    {
                        this._EndTime = DateTime.SpecifyKind(DateTime.Parse(value, CultureInfo.InvariantCulture), DateTimeKind.Utc);
                    }
                    else
                    {
                        this._EndTime = new DateTime();
                    }
                    break;
            }
        }
    }
}
