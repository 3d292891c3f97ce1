/*
 * Registers the configuration persistence services with dependency injection, choosing PostgreSQL
 * or SQL Server implementations by the database type in the initialization context.
 * ConfigureConfigurationSqlRepository is the fluent entry point on the runtime options: it passes
 * the options' Services to AddConfigurationSqlRepository and returns the same options so calls can
 * be chained. Both branches give every DbContext they add the context's ContextBuilderAction and
 * register SimulationRepository for ISimulationRepository.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Configuration.MultiUser;
using FendaVia.Em2s.Configuration.Sql;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Configuration;

namespace FendaVia.Em2s.Configuration;

public static class ConfigurationVersionRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureConfigurationSqlRepository(this Em2sRuntimeOptions runtimeOptions, InfrastructureInitializationContext infrastructureInitializationContext)
    {
        AddConfigurationSqlRepository(runtimeOptions.Services, infrastructureInitializationContext);

        return runtimeOptions;
    }

    /// <summary>
    /// Returns the same collection so more registrations can be chained on it.
    /// </summary>
    internal static IServiceCollection AddConfigurationSqlRepository(this IServiceCollection services, InfrastructureInitializationContext infrastructureInitializationContext)
    {
        // Any value other than PostgreSql falls through to the SQL Server registrations. Only that
        // branch registers MultiUserDbContext and IUserModificationsProvider.
        if (infrastructureInitializationContext.Type == DatabaseType.PostgreSql)
        {
            // The scoped ConfigurationDatabaseContext registration resolves the provider-specific
            // context. Code that asks for the base type therefore gets the same scoped instance
            // that AddDbContext registered.
            services.AddDbContext<PostgresConfigurationDatabaseContext>(infrastructureInitializationContext.ContextBuilderAction)
                    .AddScoped<ConfigurationDatabaseContext>(sp => sp.GetRequiredService<PostgresConfigurationDatabaseContext>())
                    .AddScoped<IConfigurationVersionRepository, PostgresConfigurationVersionRepository>()
                    .AddScoped<ISimulationRepository, SimulationRepository>();
        }
        else
        {
            services.AddDbContext<SqlConfigurationDatabaseContext>(infrastructureInitializationContext.ContextBuilderAction)
                    .AddScoped<ConfigurationDatabaseContext>(sp => sp.GetRequiredService<SqlConfigurationDatabaseContext>())
                    .AddScoped<IConfigurationVersionRepository, SqlConfigurationVersionRepository>()
                    .AddDbContext<MultiUserDbContext>(infrastructureInitializationContext.ContextBuilderAction)
                    .AddScoped<IUserModificationsProvider, SqlUserModificationsProvider>()
                    .AddScoped<ISimulationRepository, SimulationRepository>();
        }

        return services;
    }
}
