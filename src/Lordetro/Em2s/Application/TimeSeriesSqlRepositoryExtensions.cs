/*
 * Points the time series, forecast and data-sample comment repositories at SQL Server, all using
 * one connection string. The string is read from configuration under
 * runtimeOptions.ConnectionStringName. The historization startup task is then registered only when
 * its feature flag key is present.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s.TimeSeries.CommentManagement;
using FendaVia.Em2s.TimeSeries.ForecastData.Sql;
using FendaVia.Em2s.TimeSeries.Sql;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.Sql;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

/// <summary>
/// Extensions for the time series SQL repositories.
/// </summary>
public static class TimeSeriesSqlRepositoryExtensions
{
    /// <summary>
    /// Add the Time Series infrastructure service with Data Sample persisted in a database SQLServer.
    /// </summary>
    /// <param name="runtimeOptions">The option.</param>
    /// <returns>The <see cref="Em2sRuntimeOptions"/>.</returns>
    public static Em2sRuntimeOptions ConfigureTimeSeriesSqlServerRepository(this Em2sRuntimeOptions runtimeOptions)
    {
        // If no connection string exists under that name, GetConnectionString returns null, and
        // that null is passed to every repository option below.
        string connectionString = runtimeOptions.Configuration.GetConnectionString(runtimeOptions.ConnectionStringName);

        // The repository manager and the data container repository receive the same connection
        // string.
        runtimeOptions.ConfigureTimeSeriesRepository(o =>
            o.UseDefaultSqlTimeSeriesRepositoryManager(opt =>
            {
                opt.ConnectionString = connectionString;
            })
            .UseSqlTimeSeriesDataContainerRepository(opt =>
            {
                opt.ConnectionString = connectionString;
            }));

        // Forecast data uses its own manager but the same SQL data container repository type and
        // the same connection string.
        runtimeOptions.ConfigureForecastTimeSeriesRepository(o =>
            o.UseDefaultSqlTimeSeriesForecastDataRepositoryManager(opt =>
            {
                opt.ConnectionString = connectionString;
            })
            .UseSqlTimeSeriesDataContainerRepository(opt =>
            {
                opt.ConnectionString = connectionString;
            }));

        runtimeOptions.ConfigureTimeSeriesDataSamplesCommentRepository(o =>
        {
            o.UseSqlDataSamplesCommentRepository(opt =>
            {
                opt.ConnectionString = connectionString;
            });
        });

        // This runs last. It is also public, so it can be called on its own without the
        // repositories.
        runtimeOptions.AddTimeSeriesHistorizationOptions();

        return runtimeOptions;
    }

    public static Em2sRuntimeOptions AddTimeSeriesHistorizationOptions(this Em2sRuntimeOptions options)
    {
        // The key is built from the features section key and the historization options key, joined
        // by a colon, and read as a nullable bool.
        bool? historizationIsEnabled = options.Configuration.GetValue<bool?>($"{FeatureManagementConstants.FeaturesSectionKey}:{TimeSeriesHistorizationOptions.Key}");

        // Only the presence of the key is checked. For example, a value of false still registers
        // the task, while a missing key skips it.
        if (historizationIsEnabled is not null)
        {
            options.Services.AddTransient<IStartupTask, HistorizationSettingsSqlServerStartupTask>();
        }

        return options;
    }
}
