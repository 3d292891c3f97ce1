/*
 * Registers the SQL-backed entity state store with dependency injection.
 * ConfigureEntityStatesSqlRepository is the runtime-options entry point and only forwards to
 * AddEntityStatesSqlRepository, which adds EntityStatesContext configured by the caller's options
 * action and maps IEntityStatesRepository to EntityStatesRepository.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.EntityStates;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class EntityStatesSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureEntityStatesSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddEntityStatesSqlRepository(dbContextOptions);

        // Hands back the same options instance so further Configure calls can be chained.
        return runtimeOptions;
    }

    public static IServiceCollection AddEntityStatesSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<EntityStatesContext>(optionsAction);
        // Scoped to match the EntityStatesContext lifetime from AddDbContext.
        services.AddScoped<IEntityStatesRepository, EntityStatesRepository>();

        return services;
    }
}
