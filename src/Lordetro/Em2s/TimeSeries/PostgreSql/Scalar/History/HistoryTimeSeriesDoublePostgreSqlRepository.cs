using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.History;

/// <summary>
/// PostgreSQL data sample history of double time series.
/// </summary>
internal class HistoryTimeSeriesDoublePostgreSqlRepository : IHistoryTimeSeriesRepository<double>
{
}
