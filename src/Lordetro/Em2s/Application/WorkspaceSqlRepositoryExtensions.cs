/*
 * Registers workspace persistence: AnalyticViewContext with options from the caller and a scoped
 * AnalyticViewRepository over it. The runtime-options overload forwards to the service-collection
 * overload and returns the options for chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Web.API.Workspace;
using Lordetro.Em2s.Application.Workspace;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class WorkspaceSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureWorkspaceSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddWorkspaceSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddWorkspaceSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<AnalyticViewContext>(optionsAction);
        // Scoped, like the context from AddDbContext, so the repository and its context share one
        // scope.
        services.AddScoped<IAnalyticViewRepository, AnalyticViewRepository>();

        return services;
    }
}
