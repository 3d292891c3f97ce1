namespace FendaVia.Em2s.Entities;

/// <summary>
/// The series the computed series is computed from.
/// </summary>
public sealed record GetComputedSeriesSourcesQuery(Guid TimeSeriesId);
