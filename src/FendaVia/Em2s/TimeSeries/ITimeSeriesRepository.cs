namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Stores the observed data samples of time series whose values are <typeparamref name="TValue"/>.
/// </summary>
public interface ITimeSeriesRepository<TValue>
{
}
