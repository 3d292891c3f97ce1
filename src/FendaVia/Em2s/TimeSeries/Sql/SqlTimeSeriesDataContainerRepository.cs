namespace FendaVia.Em2s.TimeSeries.Sql;

/// <summary>
/// SQL Server containers of the time-series data samples.
/// </summary>
internal class SqlTimeSeriesDataContainerRepository : ITimeSeriesDataContainerRepository
{
    public SqlTimeSeriesDataContainerRepository(string connectionString)
    {
        this.ConnectionString = connectionString;
    }

    public string ConnectionString { get; }
}
