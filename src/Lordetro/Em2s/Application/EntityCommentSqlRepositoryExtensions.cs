/*
 * Registers the SQL-backed entity comment store with dependency injection.
 * ConfigureEntityCommentSqlRepository is the runtime-options entry point and only forwards to
 * AddEntityCommentSqlRepository, which adds EntityCommentContext configured by the caller's
 * options action and maps IEntityCommentRepository to EntityCommentRepository.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.EntityComment;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class EntityCommentSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureEntityCommentSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddEntityCommentSqlRepository(dbContextOptions);

        // Hands back the same options instance so further Configure calls can be chained.
        return runtimeOptions;
    }

    public static IServiceCollection AddEntityCommentSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<EntityCommentContext>(optionsAction);
        // Scoped to match the EntityCommentContext lifetime from AddDbContext.
        services.AddScoped<IEntityCommentRepository, EntityCommentRepository>();

        return services;
    }
}
