namespace FendaVia.Em2s.TimeSeries.Sql;

/// <summary>
/// Hands out SQL Server data sample repositories on its connection string.
/// </summary>
internal class SqlTimeSeriesRepositoryManager : ITimeSeriesRepositoryManager
{
    private readonly string connectionString;

    public SqlTimeSeriesRepositoryManager(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public ITimeSeriesRepository<TValue> GetRepository<TValue>(TimeSeriesBase<TValue> timeSeries)
    {
        return new SqlTimeSeriesRepository<TValue>(this.connectionString);
    }
}
