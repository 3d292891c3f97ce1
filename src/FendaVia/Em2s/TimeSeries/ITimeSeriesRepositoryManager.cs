namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Hands out the data sample repository of a time series.
/// </summary>
public interface ITimeSeriesRepositoryManager
{
    ITimeSeriesRepository<TValue> GetRepository<TValue>(TimeSeriesBase<TValue> timeSeries);
}
