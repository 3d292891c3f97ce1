/*
 * Adds the time series dependency context and repository to the service collection when the
 * runtime configuration reports stateless mode. Otherwise the options are returned unchanged.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s.TimeSeries.Dependencies;

namespace Lordetro.Em2s.Application.TimeSeriesDependencies;

[ExcludeFromCodeCoverage]
public static class TimeSeriesDependencyExtensions
{
    public static Em2sRuntimeOptions ConfigureTimeSeriesDependenciesRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        // Without stateless mode, nothing is registered and ITimeSeriesDependenciesRepository
        // cannot be resolved from here.
        if (runtimeOptions.Configuration.IsStateless())
        {
            runtimeOptions.Services.AddTimeSeriesDependenciesRepository(dbContextOptions);
        }

        return runtimeOptions;
    }

    /// <summary>
    /// Context and repository are both scoped, so one request shares one context.
    /// </summary>
    public static IServiceCollection AddTimeSeriesDependenciesRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        return services
            .AddDbContext<TimeSeriesDependenciesContext>(optionsAction)
            .AddScoped<ITimeSeriesDependenciesRepository, TimeSeriesDependenciesRepository>();
    }
}
