namespace FendaVia.Em2s.Entities;

/// <summary>
/// The series computed from the series.
/// </summary>
public sealed record GetComputedSeriesTargetsQuery(Guid TimeSeriesId);
