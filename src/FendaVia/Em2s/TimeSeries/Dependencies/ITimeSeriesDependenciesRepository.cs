namespace FendaVia.Em2s.TimeSeries.Dependencies;

/// <summary>
/// Reads the dependencies between time series valid in the current configuration version.
/// </summary>
public interface ITimeSeriesDependenciesRepository
{
    /// <summary>
    /// The series the series is computed from.
    /// </summary>
    Task<IReadOnlyCollection<Guid>> GetPredecessorsIdentifiersAsync(Guid timeSeriesId);

    /// <summary>
    /// The series computed from the series.
    /// </summary>
    Task<IReadOnlyCollection<Guid>> GetSuccessorsIdentifiersAsync(Guid timeSeriesId);
}
