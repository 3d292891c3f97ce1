using FendaVia.Em2s.TimeSeries.ForecastData;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Forecast;

/// <summary>
/// PostgreSQL forecast data samples of time series whose values are stored as binaries.
/// </summary>
internal class BinaryPostgreSqlTimeSeriesForecastDataRepository<TValue> : ITimeSeriesForecastDataRepository<TValue>
{
}
