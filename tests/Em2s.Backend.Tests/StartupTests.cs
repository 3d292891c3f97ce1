/*
 * Checks which tables the startup tasks leave in the em2s schema. The list is compared before and
 * after running the startup tasks again, so a second run must neither drop nor add tables. A
 * startup without the stateless store must skip the document and dependencies tables. A failing
 * SQL Server migration must make the startup task throw.
 */
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public class StartupTests(BackendFixture fixture)
{
    [Fact]
    public async Task Startup_leaves_every_table_in_place_and_runs_again()
    {
        // Kept in byte order to match the query's COLLATE "C": uppercase names come first, and
        // "mt_doc_entities" sorts last.
        string[] expected =
        [
            "AnalyticView", "AuditLogs", "ConfigurationVersion", "ConnectorStatus", "Dashboard", "DataSampleHistorizationOption",
            "EntityComment", "EntityStates", "MessageAreaSystemMessageNotification", "MessageAreaUserMessageNotification",
            "Profile", "ProfilePermission", "Simulation", "TaskHistory", "TimeSeriesDependencies", "UserProfile", "UserRole",
            "UserSettings", "mt_doc_entities",
        ];

        Assert.Equal(expected, await TablesAsync(fixture.ConnectionString));

        // Runs the startup tasks a second time on the already migrated database.
        await fixture.Services.RunStartupTasksAsync();

        Assert.Equal(expected, await TablesAsync(fixture.ConnectionString));
    }

    [Fact]
    public async Task Sql_server_tasks_history_migration_that_fails_stops_the_start()
    {
        // The connection string points to port 1 with a one-second connect timeout, so the
        // migration fails quickly when it cannot connect.
        await using var provider = TimeSeriesStorageTests.SqlServer(new() { ["ConnectionStrings:DefaultEm2sRepository"] = "Server=localhost,1;Database=em2s;Connect Timeout=1" });

        await Assert.ThrowsAnyAsync<Exception>(() => provider.GetServices<IStartupTask>().OfType<SqlMigrationStartupTask>().Single().ExecuteAsync());
    }

    internal static async Task<string[]> TablesAsync(string connectionString)
    {
        await using var connection = new NpgsqlConnection(connectionString);
        await connection.OpenAsync();
        // The EF migrations history table is left out so only application tables are compared.
        await using var command = new NpgsqlCommand("SELECT table_name FROM information_schema.tables WHERE table_schema = 'em2s' AND table_name <> '__EFMigrationsHistory' ORDER BY table_name COLLATE \"C\"", connection);
        await using var reader = await command.ExecuteReaderAsync();
        var tables = new List<string>();
        while (await reader.ReadAsync())
        {
            tables.Add(reader.GetString(0));
        }

        return [.. tables];
    }
}

public class NonStatelessStartupTests(NonStatelessBackendFixture fixture) : IClassFixture<NonStatelessBackendFixture>
{
    [Fact]
    public async Task Startup_without_stateless_makes_neither_the_document_nor_the_dependencies_table()
    {
        // The fixture ran the startup tasks to completion.
        var tables = await StartupTests.TablesAsync(fixture.ConnectionString);

        Assert.Contains("Dashboard", tables);
        Assert.DoesNotContain("mt_doc_entities", tables);
        Assert.DoesNotContain("TimeSeriesDependencies", tables);
    }
}
