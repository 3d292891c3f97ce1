/*
 * Writes the configured historization flag as an EnableHistory extended property on four SQL
 * Server time series tables at startup. One connection, opened from DefaultEm2sRepository, is
 * reused for all the tables. Each table runs the same batch, which updates the property if it
 * already exists on that table and adds it otherwise. Running the task again only overwrites the
 * values.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using FendaVia.Em2s.Runtime;
using System.Data;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.Sql
{
    [ExcludeFromCodeCoverage]
    internal class HistorizationSettingsSqlServerStartupTask : IStartupTask
    {
        private readonly IConfiguration configuration;

        public HistorizationSettingsSqlServerStartupTask(IConfiguration configuration)
        {
            this.configuration = configuration;
        }
        public string Name => nameof(HistorizationSettingsSqlServerStartupTask);
        public bool RethrowException => true;

        public async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            var connectionString = configuration.GetConnectionString("DefaultEm2sRepository");
            await using SqlConnection connection = new(connectionString);

            // A missing key gives false, so every table is marked False unless history is enabled.
            bool enableHistory = configuration.GetValue<bool>(FendaVia.Em2s.FeatureManagementConstants.FeaturesSectionKey + ":" + TimeSeriesHistorizationOptions.Key);

            List<string> tables = new()
            {
                "TimeSeriesForecastDataSampleDouble",
                "TimeSeriesDataSampleDouble",
                "TimeSeriesDataSampleBinary",
                "TimeSeriesForecastDataSampleBinary"
            };

            // OBJECT_ID resolves the table name for the existence check, while both the add and
            // the update calls target the table under the dbo schema.
            const string updatePropertySql =
            """
            IF EXISTS (SELECT 1 
                FROM   sys.extended_properties 
                WHERE  [name] = N'EnableHistory'
                AND    [major_id] = OBJECT_ID(@TableName))
            BEGIN
                -- Property exists, update it
                EXEC sp_updateextendedproperty
                    @name = N'EnableHistory',
                    @value = @Value,
                    @level0type = N'SCHEMA',
                    @level0name = N'dbo',
                    @level1type= N'TABLE',
                    @level1name = @TableName
            END
            ELSE
            BEGIN
                -- Property does not exist, create it
                EXEC sp_addextendedproperty 
                    @name = N'EnableHistory',
                    @value = @Value,
                    @level0type = N'SCHEMA',
                    @level0name = N'dbo',
                    @level1type= N'TABLE',
                    @level1name = @TableName;
            END
            """;

            connection.Open();

            foreach (var tableName in tables)
            {
                // A fresh command for each table keeps parameters from piling up. The finally
                // block disposes the command even when execution fails, and a failure ends the
                // loop, leaving later tables unchanged.
                SqlCommand command = new(updatePropertySql, connection);
                try
                {
                    // The value is stored as the string True or False from bool.ToString, not as a
                    // bit.
                    command.Parameters.AddWithValue("@Value", enableHistory.ToString());
                    command.Parameters.AddWithValue("@TableName", tableName);
                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
                finally
                {
                    if (command is not null)
                    {
                        await command.DisposeAsync();
                    }
                }
            }
        }
    }
}
