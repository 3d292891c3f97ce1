using FendaVia.Em2s.TimeSeries.ForecastData;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Forecast;

/// <summary>
/// PostgreSQL forecast data samples of double time series.
/// </summary>
internal class DoublePostgreSqlTimeSeriesForecastDataRepository : ITimeSeriesForecastDataRepository<double>
{
}
