namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Stores the containers that hold the data samples of the time series.
/// </summary>
public interface ITimeSeriesDataContainerRepository
{
}
