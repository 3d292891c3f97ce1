using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using FendaVia.Em2s.Runtime;

namespace Em2s.Backend.Tests;

/// <summary>
/// Composes the back end as the start does, on a fresh database, and runs its startup tasks.
/// </summary>
public class BackendFixture : IAsyncLifetime
{
    private readonly string adminConnectionString;

    public BackendFixture()
        : this([])
    {
    }

    /// <summary>
    /// Composes with these settings over the start's.
    /// </summary>
    protected BackendFixture(Dictionary<string, string?> overrides)
    {
        var settings = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json")
            .AddEnvironmentVariables()
            .Build();

        this.adminConnectionString = settings.GetConnectionString("DefaultEm2sRepository")!;
        this.ConnectionString = new NpgsqlConnectionStringBuilder(this.adminConnectionString) { Database = $"em2s_test_{Guid.NewGuid():N}" }.ConnectionString;
        this.Configuration = new ConfigurationBuilder()
            .AddConfiguration(settings)
            .AddInMemoryCollection(new Dictionary<string, string?>(overrides) { ["ConnectionStrings:DefaultEm2sRepository"] = this.ConnectionString })
            .Build();
    }

    public string ConnectionString { get; }

    public IConfiguration Configuration { get; }

    public ServiceProvider Services { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Composed before any connection opens, as the start does: the composition sets Npgsql's
        // timestamp switch, which Npgsql reads once.
        var services = new ServiceCollection();
        services.AddEm2sRuntime(this.Configuration);
        this.Services = services.BuildServiceProvider();

        await this.ExecuteAsync(this.adminConnectionString, $"CREATE DATABASE \"{this.DatabaseName}\"");
        await this.Services.RunStartupTasksAsync();
    }

    public async Task DisposeAsync()
    {
        await this.Services.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        await this.ExecuteAsync(this.adminConnectionString, $"DROP DATABASE IF EXISTS \"{this.DatabaseName}\" WITH (FORCE)");
    }

    private string DatabaseName => new NpgsqlConnectionStringBuilder(this.ConnectionString).Database!;

    private async Task ExecuteAsync(string connectionString, string sql)
    {
        await using var connection = new NpgsqlConnection(connectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        await command.ExecuteNonQueryAsync();
    }
}

/// <summary>
/// The back end composed with Stateless set to false.
/// </summary>
public sealed class NonStatelessBackendFixture() : BackendFixture(new() { ["Stateless"] = "false" });

/// <summary>
/// Resolves each service in a scope of its own, as a request would; the scopes end with the test.
/// </summary>
public abstract class ScopedTests(BackendFixture fixture) : IDisposable
{
    private readonly List<IServiceScope> scopes = [];

    protected BackendFixture Fixture { get; } = fixture;

    public void Dispose() => this.scopes.ForEach(s => s.Dispose());

    protected T New<T>() where T : notnull
    {
        var scope = this.Fixture.Services.CreateScope();
        this.scopes.Add(scope);
        return scope.ServiceProvider.GetRequiredService<T>();
    }
}

[CollectionDefinition(Name)]
public sealed class BackendCollection : ICollectionFixture<BackendFixture>
{
    public const string Name = "Back end";
}
