/*
 * Integration tests for how the runtime wires up time-series storage for PostgreSQL and SQL
 * Server. Repository managers are checked to return the expected repository for double and string
 * series. The DataSampleHistorizationOption row is checked to follow the historization feature
 * flag across runtime restarts on a throwaway PostgreSQL database. A SQL Server service provider
 * is built from in-memory settings to check registrations and their connection strings.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.CommentManagement;
using FendaVia.Em2s.TimeSeries.DataSamples;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Em2s.TimeSeries.ForecastData.Sql;
using FendaVia.Em2s.TimeSeries.Sql;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.Sql;
using Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Forecast;
using Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Observed;
using Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Forecast;
using Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Observed;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public class TimeSeriesStorageTests(BackendFixture fixture)
{
    /// <summary>
    /// SQL Server connection string used only to check that the SQL repositories receive the
    /// configured value.
    /// </summary>
    private const string Sql = "Server=sql;Database=em2s";
    /// <summary>
    /// Reads the four historization flags, which QueryAsync turns into a string such as "TTTT".
    /// </summary>
    private const string Row = "SELECT enable_for_observed_scalar_data, enable_for_forecast_scalar_data, enable_for_observed_binary_data, enable_for_forecast_binary_data FROM em2s.\"DataSampleHistorizationOption\"";

    [Fact]
    public void Managers_hand_back_the_double_and_binary_repositories()
    {
        using var scope = fixture.Services.CreateScope();
        var observed = scope.ServiceProvider.GetRequiredService<ITimeSeriesRepositoryManager>();
        var forecast = scope.ServiceProvider.GetRequiredService<ITimeSeriesForecastDataRepositoryManager>();

        // A double series maps to the scalar repository and a string series maps to the binary
        // one, for observed data here and for forecast data below.
        Assert.IsType<DoublePostgreSqlTimeSeriesRepository>(observed.GetRepository(new Series<double>()));
        Assert.IsType<BinaryPostgreSqlTimeSeriesRepository<string>>(observed.GetRepository(new Series<string>()));
        Assert.IsType<DoublePostgreSqlTimeSeriesForecastDataRepository>(forecast.GetRepository(new Series<double>()));
        Assert.IsType<BinaryPostgreSqlTimeSeriesForecastDataRepository<string>>(forecast.GetRepository(new Series<string>()));
    }

    [Fact]
    public async Task Start_keeps_the_historization_row_in_line_with_the_feature()
    {
        // A fresh database per run keeps the startup tasks from seeing state left by other tests.
        var database = $"em2s_ts_{Guid.NewGuid():N}";
        var connectionString = new NpgsqlConnectionStringBuilder(fixture.ConnectionString) { Database = database }.ConnectionString;
        await QueryAsync(fixture.ConnectionString, $"CREATE DATABASE \"{database}\"");
        try
        {
            Assert.Equal("TTTT", await StartAsync(connectionString, true));
            // Restarting with the feature off must clear all four flags, and the following restart
            // with it on must set them all again.
            Assert.Equal("FFFF", await StartAsync(connectionString, false));
            Assert.Equal("TTTT", await StartAsync(connectionString, true));
        }
        finally
        {
            // WITH (FORCE) drops the database even if connections to it are still open.
            await QueryAsync(fixture.ConnectionString, $"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)");
        }
    }

    [Fact]
    public void Sql_server_start_registers_its_repositories_and_the_historization_task_only_when_the_key_is_present()
    {
        // The key is present but set to "false". The startup task is still expected, because its
        // registration depends on the key being present, not on its value.
        using var provider = SqlServer(new() { ["Features:TimeSeriesDataSampleHistorization"] = "false" });
        var series = new Series<double>();
        Assert.Equal(Sql, Assert.IsType<SqlTimeSeriesRepository<double>>(provider.GetRequiredService<ITimeSeriesRepositoryManager>().GetRepository(series)).ConnectionString);
        Assert.Equal(Sql, Assert.IsType<SqlTimeSeriesForecastDataRepository<double>>(provider.GetRequiredService<ITimeSeriesForecastDataRepositoryManager>().GetRepository(series)).ConnectionString);
        Assert.Equal(Sql, Assert.IsType<SqlTimeSeriesDataContainerRepository>(provider.GetRequiredService<ITimeSeriesDataContainerRepository>()).ConnectionString);
        Assert.Equal(Sql, Assert.IsType<SqlDataSamplesCommentRepository>(provider.GetRequiredService<IDataSamplesCommentRepository>()).ConnectionString);
        Assert.Single(provider.GetServices<IStartupTask>().OfType<HistorizationSettingsSqlServerStartupTask>());
        using var withoutKey = SqlServer([]);
        Assert.Empty(withoutKey.GetServices<IStartupTask>().OfType<HistorizationSettingsSqlServerStartupTask>());
    }

    internal static ServiceProvider SqlServer(Dictionary<string, string?> settings)
    {
        // Mutates the caller's dictionary. DatabaseType is always overwritten, while a connection
        // string that is already present is kept.
        settings["DatabaseType"] = "SqlServer";
        settings.TryAdd("ConnectionStrings:DefaultEm2sRepository", Sql);
        var services = new ServiceCollection();
        services.AddEm2sRuntime(new ConfigurationBuilder().AddInMemoryCollection(settings).Build());
        return services.BuildServiceProvider();
    }

    private async Task<string> StartAsync(string connectionString, bool historization)
    {
        var services = new ServiceCollection();
        // The in-memory settings are added after the fixture configuration, so they override its
        // connection string and feature flag.
        services.AddEm2sRuntime(new ConfigurationBuilder()
            .AddConfiguration(fixture.Configuration)
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["ConnectionStrings:DefaultEm2sRepository"] = connectionString,
                ["Features:TimeSeriesDataSampleHistorization"] = historization.ToString(),
            })
            .Build());
        // The provider is disposed before the row is read, so the startup tasks have finished with
        // the database by then.
        await using (var provider = services.BuildServiceProvider())
        {
            await provider.RunStartupTasksAsync();
        }

        return await QueryAsync(connectionString, Row);
    }

    private static async Task<string> QueryAsync(string connectionString, string sql)
    {
        await using var connection = new NpgsqlConnection(connectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        await using var reader = await command.ExecuteReaderAsync();
        // Rows are concatenated, so the result is empty for statements such as CREATE DATABASE
        // that return no rows. A single flag row yields four characters. Each column must be
        // boolean for GetBoolean to succeed.
        var row = "";
        while (await reader.ReadAsync())
        {
            for (var i = 0; i < reader.FieldCount; i++)
            {
                row += reader.GetBoolean(i) ? "T" : "F";
            }
        }

        return row;
    }

    /// <summary>
    /// Minimal concrete series whose only role is to pick a repository by value type.
    /// </summary>
    private sealed class Series<TValue> : TimeSeriesBase<TValue>;
}
