using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Binary.History;

/// <summary>
/// PostgreSQL data sample history of time series whose values are stored as binaries.
/// </summary>
internal class HistoryTimeSeriesBinariesPostgreSqlRepository<TValue> : IHistoryTimeSeriesRepository<TValue>
{
}
