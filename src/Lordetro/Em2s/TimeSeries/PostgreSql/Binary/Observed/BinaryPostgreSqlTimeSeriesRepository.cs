using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Observed;

/// <summary>
/// PostgreSQL observed data samples of time series whose values are stored as binaries.
/// </summary>
internal class BinaryPostgreSqlTimeSeriesRepository<TValue> : ITimeSeriesRepository<TValue>
{
}
