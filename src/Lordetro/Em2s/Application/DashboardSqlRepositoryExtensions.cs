/*
 * Registers the SQL dashboard store: DashboardDbContext on the caller's provider options, plus the
 * repository behind IDashboardRepository. The Configure form forwards the options' service
 * collection to the Add form and returns the options, so configuration calls can chain.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Web.API.Dashboard;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class DashboardSqlRepositoryExtensions
{
    /// <summary>
    /// The options action is not run here; it is stored and applied each time a context is built.
    /// </summary>
    public static Em2sRuntimeOptions ConfigureDashboardSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddDashboardSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddDashboardSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<DashboardDbContext>(optionsAction);
        // Scoped to match the DashboardDbContext lifetime from AddDbContext.
        services.AddScoped<IDashboardRepository, DashboardRepository>();

        return services;
    }
}
