/*
 * Postgres configuration context that keeps the base model mapping and supplies only the user
 * statistics query.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.Configuration;

internal class PostgresConfigurationDatabaseContext : ConfigurationDatabaseContext
{
    public PostgresConfigurationDatabaseContext(DbContextOptions<PostgresConfigurationDatabaseContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Always throws, so calling this base abstract method on this context fails with
    /// NotSupportedException.
    /// </summary>
    public override UserModificationStatsDatabase GetUserObjectProperties(string userId)
    {
        throw new NotSupportedException();
    }
}
