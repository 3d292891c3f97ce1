/*
 * Runs the real DatabaseMigrationTask from the runtime composition, with a fake database that logs
 * every call instead of touching a server. Each component gets the connection string
 * "Database=<name>", a required version of 2, and a script embedded in this test assembly. The
 * expected logs fix the order: first the version of every component is read, then the pre action
 * runs, then the scripts run only for components below version 2 in listed order, and then the
 * post action runs. A missing script stops the run after the pre action, and with the feature off
 * nothing is called at all.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Database;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public class DatabaseMigrationTests(BackendFixture fixture)
{
    /// <summary>
    /// The text the embedded script is expected to hold; the fake logs whatever text it is asked to
    /// run, so asserts compare against this.
    /// </summary>
    private const string Script = "INSERT INTO dbo.ComponentVersion (ComponentName, [Version]) VALUES (N'Test', 2);";
    private const string Sql = "ComponentMigration.sql";

    [Fact]
    public async Task Migration_runs_the_script_of_each_out_of_date_component_in_order_between_the_actions()
    {
        // A at version 1 and C at version 0 are below the required 2, so their scripts run; B at 2
        // is skipped. A runs before C because that is the option order.
        Assert.Equal(
            ["version A", "version B", "version C", "pre", $"run Database=A {Script}", $"run Database=C {Script}", "post"],
            await MigrateAsync(true, ("A", 1, Sql), ("B", 2, Sql), ("C", 0, Sql)));
        // A current component still gets the pre and post actions, just no script.
        Assert.Equal(["version A", "pre", "post"], await MigrateAsync(true, ("A", 2, Sql)));
    }

    [Fact]
    public async Task Migration_runs_nothing_with_the_feature_off()
    {
        // With the feature off, not even a version is read.
        Assert.Empty(await MigrateAsync(false, ("A", 1, Sql)));
    }

    [Fact]
    public async Task Missing_script_throws_before_any_script_runs()
    {
        // M's script is missing. Both versions are read and the pre action runs, then
        // ArgumentException stops the run before A's script or the post action.
        Assert.Equal(["version M", "version A", "pre", nameof(ArgumentException)], await MigrateAsync(true, ("M", 1, "Missing.sql"), ("A", 1, Sql)));
    }

    private async Task<List<string>> MigrateAsync(bool enabled, params (string Name, int Version, string Script)[] components)
    {
        // Layered over the fixture's configuration so the real composition applies, plus one
        // connection string per component and the feature flag.
        var configuration = new ConfigurationBuilder()
            .AddConfiguration(fixture.Configuration)
            .AddInMemoryCollection(components.Select(c => KeyValuePair.Create($"ConnectionStrings:{c.Name}", (string?)$"Database={c.Name}"))
                .Append(KeyValuePair.Create("Features:DatabaseAutoMigration", (string?)enabled.ToString())))
            .Build();
        var database = new Database(components.ToDictionary(c => c.Name, c => c.Version));
        var services = new ServiceCollection();
        services.AddEm2sRuntime(configuration);
        // Registered after AddEm2sRuntime, so a single resolution of IEm2sSqlDatabase gets the
        // fake, since the last registration wins.
        services.AddSingleton<IEm2sSqlDatabase>(database).AddSingleton<IPreDatabaseMigrationAction>(database).AddSingleton<IPostDatabaseMigrationAction>(database);
        services.Configure<DatabaseMigrationOptionCollection>(o =>
        {
            foreach (var c in components)
            {
                o.Add(new() { ComponentName = c.Name, ConnectionStringName = c.Name, MigrationScriptName = c.Script, RequiredVersion = 2, TypeInAssemblyContainingEmbeddedScript = typeof(DatabaseMigrationTests) });
            }
        });
        await using var provider = services.BuildServiceProvider();
        try
        {
            // Only ArgumentException is caught and logged, so any other exception fails the test.
            await provider.GetServices<IStartupTask>().OfType<DatabaseMigrationTask>().Single().ExecuteAsync();
        }
        catch (ArgumentException e)
        {
            database.Log.Add(e.GetType().Name);
        }

        return database.Log;
    }

    /// <summary>
    /// Versions come from the given map, so asking for an unlisted component would throw
    /// KeyNotFoundException.
    /// </summary>
    private sealed class Database(Dictionary<string, int> versions) : IEm2sSqlDatabase, IPreDatabaseMigrationAction, IPostDatabaseMigrationAction
    {
        public List<string> Log { get; } = [];

        public ComponentDatabaseVersion GetComponentDatabaseVersion(string componentName)
        {
            this.Log.Add($"version {componentName}");
            return new(componentName, versions[componentName], 2);
        }

        /// <summary>
        /// Logs the connection string and script text instead of executing them.
        /// </summary>
        public void RunScript(string connectionString, string script) => this.Log.Add($"run {connectionString} {script}");

        Task IPreDatabaseMigrationAction.ExecuteAsync(DatabaseMigrationContext context, CancellationToken cancellationToken) => this.Add("pre");

        Task IPostDatabaseMigrationAction.ExecuteAsync(DatabaseMigrationContext context, CancellationToken cancellationToken) => this.Add("post");

        private Task Add(string entry)
        {
            this.Log.Add(entry);
            return Task.CompletedTask;
        }
    }
}
