namespace FendaVia.Em2s.TimeSeries.ForecastData.Sql;

/// <summary>
/// SQL Server forecast data samples of time series whose values are <typeparamref name="TValue"/>.
/// </summary>
internal class SqlTimeSeriesForecastDataRepository<TValue> : ITimeSeriesForecastDataRepository<TValue>
{
    public SqlTimeSeriesForecastDataRepository(string connectionString)
    {
        this.ConnectionString = connectionString;
    }

    public string ConnectionString { get; }
}
