/*
 * Adds no handlers: Subscribe runs the base registration and then only fetches
 * WPAnalyticsManager's instance.
 */
using MisaFen;

public class WPDeltaDNAManager : LORNETIADeltaDNAManager
{
    public WPDeltaDNAManager() : base()
    {
    }

    protected override void Subscribe()
    {
        base.Subscribe();

        WPAnalyticsManager am = WPAnalyticsManager.Instance;
    }
}
