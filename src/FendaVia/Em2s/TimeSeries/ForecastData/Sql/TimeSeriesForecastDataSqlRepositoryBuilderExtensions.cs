/*
 * Registers the SQL Server forecast repository manager through a builder over the runtime's
 * service collection. The Configure method only creates the builder, passes it to the caller, and
 * returns the options for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;

namespace FendaVia.Em2s.TimeSeries.ForecastData.Sql;

/// <summary>
/// Registers the SQL Server repositories of the forecast data samples.
/// </summary>
public static class TimeSeriesForecastDataSqlRepositoryBuilderExtensions
{
    public static Em2sRuntimeOptions ConfigureForecastTimeSeriesRepository(this Em2sRuntimeOptions runtimeOptions, Action<TimeSeriesRepositoryBuilder> configure)
    {
        configure(new TimeSeriesRepositoryBuilder(runtimeOptions.Services));

        return runtimeOptions;
    }

    public static TimeSeriesRepositoryBuilder UseDefaultSqlTimeSeriesForecastDataRepositoryManager(this TimeSeriesRepositoryBuilder builder, Action<TimeSeriesRepositoryOptions> configure)
    {
        string connectionString = TimeSeriesRepositoryBuilder.GetConnectionString(configure);
        // AddTransient appends, so calling this twice adds a second registration, and a single
        // resolve returns the last one added.
        builder.Services.AddTransient<ITimeSeriesForecastDataRepositoryManager>(_ => new SqlTimeSeriesForecastDataRepositoryManager(connectionString));

        return builder;
    }
}
