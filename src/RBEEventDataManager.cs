/*
 * Supplies event records from a JSON blueprint file, registers two other data managers as
 * dependencies, and counts seconds left before an event ends.
 */
using System.IO;
using MisaFen;

public class RBEEventDataManager : DataManager<RBEEventDataManager, RBEEventData>
{
    protected override string BuildFilePath()
    {
        return Path.Combine("Blueprints", "db_RBEEvents.json");
    }

    public RBEEventDataManager()
    {
        AddDependency(RBEPointMethodGroupDataManager.Instance);
        AddDependency(RBESegmentDataManager.Instance);
    }

    public int SecondsUntilEventEnd(RBEEventData data)
    {
        uint timeUtc = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc);
        if (data == null)
        {
            return 0;
        }

        uint endTimeUtc = UnityExtensions.UnixTimestamp(data.EndTime);
        // Stops here once the end has passed, so the unsigned subtraction below never wraps.
        if (timeUtc >= endTimeUtc)
        {
            return 0;
        }

        return (int)(endTimeUtc - timeUtc);
    }
}
