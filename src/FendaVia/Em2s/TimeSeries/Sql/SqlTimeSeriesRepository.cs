namespace FendaVia.Em2s.TimeSeries.Sql;

/// <summary>
/// SQL Server observed data samples of time series whose values are <typeparamref name="TValue"/>.
/// </summary>
internal class SqlTimeSeriesRepository<TValue> : ITimeSeriesRepository<TValue>
{
    public SqlTimeSeriesRepository(string connectionString)
    {
        this.ConnectionString = connectionString;
    }

    public string ConnectionString { get; }
}
