/*
 * Registers the SQL audit log store: the audit log EF Core context on the caller's provider
 * options, plus its repository. The Configure form passes the options' service collection to the
 * Add form and returns the options, so runtime configuration calls keep chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.Foundation.Audit;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class AuditLogSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureAuditLogSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddAuditLogSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddAuditLogSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<DbAuditLogContext>(optionsAction);
        // Scoped to match the DbAuditLogContext lifetime from AddDbContext.
        services.AddScoped<IAuditLogRepository, AuditLogRepository>();

        return services;
    }
}
