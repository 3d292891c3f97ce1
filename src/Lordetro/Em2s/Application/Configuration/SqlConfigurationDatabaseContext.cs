/*
 * Gives the configuration database context a SQL query that counts a user's edits.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.Configuration;

internal class SqlConfigurationDatabaseContext : ConfigurationDatabaseContext
{
    public SqlConfigurationDatabaseContext(DbContextOptions<SqlConfigurationDatabaseContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Counts the user's UserObjectProperty rows: the distinct objects edited, and all edits.
    /// </summary>
    public override UserModificationStatsDatabase GetUserObjectProperties(string userId)
    {
        // The interpolated userId is sent as a query parameter. An aggregate without GROUP BY
        // always yields one row, so Single holds even for a user with no edits, who gets 0 and 0.
        return Database.SqlQuery<UserModificationStatsDatabase>(
                $"SELECT COUNT(DISTINCT ObjectId) AS NbOfModifiedEntities, COUNT(*) AS NbOfModifications FROM UserObjectProperty WHERE UserId = {userId}")
            .AsEnumerable()
            .Single();
    }
}
