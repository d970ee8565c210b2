using MisaFen;

/// <summary>
/// The row type of the tables that are read as keys and values (MiscParams, PVPConfigDataManager)
/// rather than as rows of their own: such a table keeps its values on the manager and no rows.
/// </summary>
public class DummyData : LoadableData
{
}
