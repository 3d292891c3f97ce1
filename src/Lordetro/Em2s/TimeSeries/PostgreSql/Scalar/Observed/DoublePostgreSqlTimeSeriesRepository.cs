using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Observed;

/// <summary>
/// PostgreSQL observed data samples of double time series.
/// </summary>
internal class DoublePostgreSqlTimeSeriesRepository : ITimeSeriesRepository<double>
{
}
