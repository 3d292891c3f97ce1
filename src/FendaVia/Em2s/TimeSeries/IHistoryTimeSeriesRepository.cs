namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Stores the history of the data samples of time series whose values are <typeparamref name="TValue"/>.
/// </summary>
public interface IHistoryTimeSeriesRepository<TValue>
{
}
