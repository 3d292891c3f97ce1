namespace FendaVia.Em2s.TimeSeries.ForecastData;

/// <summary>
/// Stores the forecast data samples of time series whose values are <typeparamref name="TValue"/>.
/// </summary>
public interface ITimeSeriesForecastDataRepository<TValue>
{
}
