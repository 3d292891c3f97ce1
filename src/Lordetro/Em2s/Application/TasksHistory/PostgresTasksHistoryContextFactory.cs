/*
 * Gives the shared task history model a Postgres-specific context type and a factory for it. The
 * factory passes its base a delegate that wraps the supplied options in that context.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore;

using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.TasksHistory;

internal class PostgresTasksHistoryContext : TasksHistoryContext
{
    /// <summary>
    /// Typed options let the container register this context separately from the SQL one.
    /// </summary>
    public PostgresTasksHistoryContext(DbContextOptions<PostgresTasksHistoryContext> options) : base(options)
    {
    }
}

[ExcludeFromCodeCoverage]
internal class PostgresTasksHistoryContextFactory : BasePostgresDbContextFactory<PostgresTasksHistoryContext>
{
    public PostgresTasksHistoryContextFactory()
        : base((opt) => { return new PostgresTasksHistoryContext(opt); })
    {
    }
}
