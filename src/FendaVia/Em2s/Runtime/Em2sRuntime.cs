/*
 * Builds the back end's service registrations from configuration, then runs its startup tasks once
 * a provider exists. AddEm2sRuntime registers the shared services and picks the database provider
 * from the configured database type and connection string. It hands both to the relational and
 * time-series setup and returns the options object, so further Configure… calls can chain on it.
 * RunStartupTasksAsync is meant for after the provider is built: it resolves each IStartupTask and
 * awaits them one at a time.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.FeatureManagement;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Foundation.Infrastructure;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Composes the back end from configuration and runs its startup tasks.
/// </summary>
public static class Em2sRuntime
{
    /// <summary>
    /// Registers the runtime's own services, then the relational and time-series infrastructure
    /// of the configured database type.
    /// </summary>
    public static Em2sRuntimeOptions AddEm2sRuntime(this IServiceCollection services, IConfiguration configuration)
    {
        // The options object wraps the same service collection and configuration, and it is
        // registered below so that later code can resolve it.
        var runtimeOptions = new Em2sRuntimeOptions(services, configuration);

        services.AddSingleton(configuration)
                .AddSingleton(runtimeOptions)
                .AddLogging(builder => builder.AddConfiguration(configuration.GetSection("Logging")).AddConsole())
                .AddMemoryCache()
                .AddSingleton<ApplicationStateStore>()
                .AddSingleton<IRootServiceProvider>(serviceProvider => new RootServiceProvider(serviceProvider))
                .AddConfigurationCoreServices()
                .AddFeatureManagement(configuration.GetSection(FeatureManagementConstants.FeaturesSectionKey));

        var databaseType = configuration.GetDatabaseType();
        // The connection string's name comes from the options; its value is read once here and
        // captured by the lambdas below.
        var connectionString = configuration.GetConnectionString(runtimeOptions.ConnectionStringName)!;
        // Only PostgreSql selects Npgsql with snake_case naming; every other database type falls
        // through to SQL Server.
        Action<DbContextOptionsBuilder> contextBuilderAction = databaseType == DatabaseType.PostgreSql
            ? options => options.UseNpgsql(connectionString).UseSnakeCaseNamingConvention()
            : options => options.UseSqlServer(connectionString);

        return runtimeOptions.ConfigureDatabaseInfrastructure(new InfrastructureInitializationContext(databaseType, connectionString, contextBuilderAction))
                             .ConfigureTimeSeriesRepositoryInfrastructure(databaseType);
    }

    /// <summary>
    /// Runs every registered startup task in registration order. A failing task stops the start
    /// only when it says so through RethrowException.
    /// </summary>
    public static async Task RunStartupTasksAsync(this IServiceProvider serviceProvider, CancellationToken cancellationToken = default)
    {
        var logger = serviceProvider.GetRequiredService<ILoggerFactory>().CreateLogger(nameof(Em2sRuntime));

        foreach (var startupTask in serviceProvider.GetServices<IStartupTask>())
        {
            logger.LogInformation("Startup task {Name} started", startupTask.Name);
            try
            {
                await startupTask.ExecuteAsync(cancellationToken);
                logger.LogInformation("Startup task {Name} completed", startupTask.Name);
            }
            catch (Exception exception) when (!startupTask.RethrowException)
            {
                // Reached only when RethrowException is false. The filter is checked before the
                // stack unwinds, so a task that asks to stop the start lets its exception leave
                // the loop unchanged, and the later tasks never run.
                logger.LogError(exception, "Startup task {Name} failed", startupTask.Name);
            }
        }
    }
}
