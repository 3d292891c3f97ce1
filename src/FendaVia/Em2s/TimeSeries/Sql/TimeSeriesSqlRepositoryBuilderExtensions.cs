/*
 * Registers the SQL Server repositories of observed data samples on a builder over the runtime's
 * services. These are the data sample repository manager and the data container repository, which
 * the forecast setup also asks for. Each Use method gets its connection string by running the
 * caller's action once, at registration.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using FendaVia.Em2s.Runtime.Configuration;

namespace FendaVia.Em2s.TimeSeries.Sql;

/// <summary>
/// Registers the SQL Server repositories of the observed data samples.
/// </summary>
public static class TimeSeriesSqlRepositoryBuilderExtensions
{
    public static Em2sRuntimeOptions ConfigureTimeSeriesRepository(this Em2sRuntimeOptions runtimeOptions, Action<TimeSeriesRepositoryBuilder> configure)
    {
        configure(new TimeSeriesRepositoryBuilder(runtimeOptions.Services));

        return runtimeOptions;
    }

    public static TimeSeriesRepositoryBuilder UseDefaultSqlTimeSeriesRepositoryManager(this TimeSeriesRepositoryBuilder builder, Action<TimeSeriesRepositoryOptions> configure)
    {
        string connectionString = TimeSeriesRepositoryBuilder.GetConnectionString(configure);
        builder.Services.AddTransient<ITimeSeriesRepositoryManager>(_ => new SqlTimeSeriesRepositoryManager(connectionString));

        return builder;
    }

    /// <summary>
    /// Observed and forecast configurations both ask for it; it is registered once.
    /// </summary>
    public static TimeSeriesRepositoryBuilder UseSqlTimeSeriesDataContainerRepository(this TimeSeriesRepositoryBuilder builder, Action<TimeSeriesRepositoryOptions> configure)
    {
        string connectionString = TimeSeriesRepositoryBuilder.GetConnectionString(configure);
        // TryAdd keeps the first registration: if another configuration registered the container
        // repository first, that connection string wins and the one read just above goes unused.
        builder.Services.TryAddTransient<ITimeSeriesDataContainerRepository>(_ => new SqlTimeSeriesDataContainerRepository(connectionString));

        return builder;
    }
}
