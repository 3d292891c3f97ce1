/*
 * Registers the SQL authorization store: DbAuthorizationContext on the caller's provider options,
 * plus the repository behind IAuthorizationRepository. The Configure form passes the options'
 * service collection to the Add form and returns the options, so runtime configuration keeps
 * chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Foundation.Authorization;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class AuthorizationSqlRepositoryExtensions
{
    /// <summary>
    /// The options action is not run here; AddDbContext keeps it and runs it whenever a context's
    /// options are built.
    /// </summary>
    public static Em2sRuntimeOptions ConfigureAuthorizationSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddAuthorizationSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddAuthorizationSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<DbAuthorizationContext>(optionsAction);
        // Scoped to match the DbAuthorizationContext lifetime from AddDbContext.
        services.AddScoped<IAuthorizationRepository, AuthorizationRepository>();

        return services;
    }
}
