namespace FendaVia.Em2s.TimeSeries.ForecastData.Sql;

/// <summary>
/// Hands out SQL Server forecast data repositories on its connection string.
/// </summary>
internal class SqlTimeSeriesForecastDataRepositoryManager : ITimeSeriesForecastDataRepositoryManager
{
    private readonly string connectionString;

    public SqlTimeSeriesForecastDataRepositoryManager(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public ITimeSeriesForecastDataRepository<TValue> GetRepository<TValue>(TimeSeriesBase<TValue> timeSeries)
    {
        return new SqlTimeSeriesForecastDataRepository<TValue>(this.connectionString);
    }
}
