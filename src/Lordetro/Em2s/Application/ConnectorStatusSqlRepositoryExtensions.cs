/*
 * Registers the SQL connector status store: ConnectorStatusDbContext on the caller's provider
 * options, the repository, and the service that callers use. The Configure form hands the options'
 * services to the Add form and returns the options for chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.ConnectorStatus;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class ConnectorStatusSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureConnectorStatusSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddConnectorStatusSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddConnectorStatusSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<ConnectorStatusDbContext>(optionsAction);
        // Scoped to match the ConnectorStatusDbContext lifetime from AddDbContext; callers use the
        // service, which passes through to the repository.
        services.AddScoped<ConnectorStatusRepository>();
        // The repository above is registered under its own class with no interface, so it can only
        // be resolved by that class.
        services.AddScoped<IConnectorStatusService, ConnectorStatusService>();

        return services;
    }
}
