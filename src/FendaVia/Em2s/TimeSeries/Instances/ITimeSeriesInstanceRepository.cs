namespace FendaVia.Em2s.TimeSeries.Instances;

/// <summary>
/// Stores the time-series instances.
/// </summary>
public interface ITimeSeriesInstanceRepository
{
}
