using FendaVia.Em2s.TimeSeries.Instances;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// PostgreSQL time-series instances.
/// </summary>
internal class PostgreSqlTimeSeriesInstanceRepository : ITimeSeriesInstanceRepository
{
}
