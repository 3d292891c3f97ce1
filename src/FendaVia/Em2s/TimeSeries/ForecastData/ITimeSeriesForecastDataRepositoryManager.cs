namespace FendaVia.Em2s.TimeSeries.ForecastData;

/// <summary>
/// Hands out the forecast data repository of a time series.
/// </summary>
public interface ITimeSeriesForecastDataRepositoryManager
{
    ITimeSeriesForecastDataRepository<TValue> GetRepository<TValue>(TimeSeriesBase<TValue> timeSeries);
}
