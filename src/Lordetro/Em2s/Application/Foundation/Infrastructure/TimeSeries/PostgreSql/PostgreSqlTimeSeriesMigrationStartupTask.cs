/*
 * Runs at startup to migrate the PostgreSQL time series database and then bring its historization
 * settings row in line with configuration. The work happens inside a service scope that supplies
 * PostgreSqlTimeSeriesContext, and the connection string comes from TimeSeriesRepositoryOptions.
 * Migration runs first so the settings table exists before it is queried. One boolean feature flag
 * is written to all four flags of the row: the row is inserted when the table is empty and
 * overwritten otherwise. Any exception is logged and rethrown.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Npgsql;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using System.Diagnostics.CodeAnalysis;
using Lordetro.Em2s.TimeSeries.PostgreSql;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.PostgreSql
{
    [ExcludeFromCodeCoverage]
    internal class PostgreSqlTimeSeriesMigrationStartupTask : IStartupTask
    {
        private readonly IConfiguration configuration;
        private readonly ILogger<PostgreSqlTimeSeriesMigrationStartupTask> logger;
        /// <summary>
        /// The root provider is used to open a scope because the DbContext is registered with a
        /// scoped lifetime.
        /// </summary>
        private readonly IRootServiceProvider serviceProvider;

        public PostgreSqlTimeSeriesMigrationStartupTask(IConfiguration configuration,
                                                   ILogger<PostgreSqlTimeSeriesMigrationStartupTask> logger,
                                                   IRootServiceProvider serviceProvider)
        {
            this.configuration = configuration;
            this.logger = logger;
            this.serviceProvider = serviceProvider;
        }

        public string Name => nameof(PostgreSqlTimeSeriesMigrationStartupTask);
        /// <summary>
        /// This is true, and the catch below logs the message and rethrows, so a failure propagates
        /// out of ExecuteAsync.
        /// </summary>
        public bool RethrowException => true;

        public async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                await serviceProvider.RunUnderServiceScopeAsync<PostgreSqlTimeSeriesContext>(async postgreSqlTimeSeriesContext =>
                {
                    // Creates PostgreSQL database if not already
                    var connectionString = serviceProvider.GetRequiredService<IOptions<TimeSeriesRepositoryOptions>>().Value.ConnectionString;

                    // The connection string is parsed only to read the database name for the log
                    // message below. A malformed connection string makes the builder throw before
                    // migration starts.
                    var builder = new NpgsqlConnectionStringBuilder(connectionString);
                    var databaseName = builder.Database;

                    // Applies pending EF Core migrations, creating the database if needed, before
                    // the historization table is read.
                    await postgreSqlTimeSeriesContext.Database.MigrateAsync(cancellationToken);

                    await using NpgsqlConnection connection = new(connectionString);
                    await connection.OpenAsync(cancellationToken);

                    logger.LogInformation("The Em2s PostgreSQL database {DatabaseName} has been created/updated", databaseName);

                    // Reads the nested key made of the features section key, a colon and the
                    // historization key. A missing key yields false, so history stays off unless
                    // it is configured.
                    bool enableHistory = configuration.GetValue<bool>(FendaVia.Em2s.FeatureManagementConstants.FeaturesSectionKey + ":" + TimeSeriesHistorizationOptions.Key);

                    // If no row exists insert a new one based on actual Features configuration 
                    if (!await postgreSqlTimeSeriesContext.DataSampleHistorizationOptions.AnyAsync(cancellationToken))
                    {
                        // ExecuteSqlAsync turns the interpolated values into SQL parameters, so
                        // the same flag lands in all four columns. For example, with enableHistory
                        // true every column is inserted as true.
                        await postgreSqlTimeSeriesContext.Database.ExecuteSqlAsync(
                            $"INSERT INTO em2s.\"DataSampleHistorizationOption\"  (enable_for_observed_scalar_data, enable_for_forecast_scalar_data, enable_for_observed_binary_data, enable_for_forecast_binary_data) VALUES ({enableHistory}, {enableHistory}, {enableHistory}, {enableHistory})"
                            , cancellationToken);
                        logger.LogInformation(enableHistory ? "Historization activated"
                            : "Historization is not activated. Set EnableHistory to true in the configuration to activate it");

                    }
                    else
                    {
                        // If configuration says not enableHistory, the row is switched off as well
                        if (!enableHistory)
                        {
                            logger.LogInformation("Historization is not activated according to current configuration");
                        }

                        // Update existing data with enableHistory options
                        var existingDataSampleOption = await postgreSqlTimeSeriesContext.DataSampleHistorizationOptions.FirstOrDefaultAsync(cancellationToken);
                        // A row exists here because AnyAsync returned true, and if the table holds
                        // several rows only the first one returned is changed. All four flags get
                        // the same value, so a flag set to false by hand is switched back on when
                        // configuration says true.
                        existingDataSampleOption.EnableForForecastBinaryData = enableHistory;
                        existingDataSampleOption.EnableForForecastScalarData = enableHistory;
                        existingDataSampleOption.EnableForObservedBinaryData = enableHistory;
                        existingDataSampleOption.EnableForObservedScalarData = enableHistory;

                        // The tracked entity's changes are written back only here, and without
                        // this call the flag updates would be lost.
                        await postgreSqlTimeSeriesContext.SaveChangesAsync(cancellationToken);

                        logger.LogInformation("Historization settings updated according to current configuration");
                    }
                });
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace, and the bare throw keeps the
                // original stack for the caller.
                logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
