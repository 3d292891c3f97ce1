using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// PostgreSQL containers of the time-series data samples.
/// </summary>
internal class PostgreSqlTimeSeriesDataContainerRepository : ITimeSeriesDataContainerRepository
{
}
