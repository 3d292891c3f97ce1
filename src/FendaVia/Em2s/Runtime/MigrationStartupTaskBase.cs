/*
 * Gives startup tasks a shared step that brings one EF Core context's database up to its latest
 * migration and then logs it. The context comes from a scope the caller creates and disposes, so
 * the context lives as long as that scope.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Applies the pending EF Core migrations of one context resolved from a scope.
/// </summary>
public abstract class MigrationStartupTaskBase
{
    private readonly ILogger logger;

    protected MigrationStartupTaskBase(ILogger logger)
    {
        this.logger = logger;
    }

    protected async Task MigrateContext<TContext>(IServiceScope scope, string database, CancellationToken cancellationToken)
        where TContext : DbContext
    {
        var context = scope.ServiceProvider.GetRequiredService<TContext>();

        await context.Database.MigrateAsync(cancellationToken);

        this.logger.LogInformation("{Context} migrated on database {Database}", typeof(TContext).Name, database);
    }
}
