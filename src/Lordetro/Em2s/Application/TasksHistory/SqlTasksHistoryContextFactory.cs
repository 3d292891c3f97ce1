/*
 * Gives the shared task history model a SQL-specific context type and a factory for it. The
 * factory passes its base a delegate that builds the context from supplied options.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore;

using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.TasksHistory;

internal class SqlTasksHistoryContext : TasksHistoryContext
{
    /// <summary>
    /// Typed options keep this registration distinct from the Postgres context.
    /// </summary>
    public SqlTasksHistoryContext(DbContextOptions<SqlTasksHistoryContext> options) : base(options)
    {
    }
}

[ExcludeFromCodeCoverage]
internal class SqlTasksHistoryContextFactory : BaseSqlDbContextFactory<SqlTasksHistoryContext>
{
    public SqlTasksHistoryContextFactory()
        : base((opt) => { return new SqlTasksHistoryContext(opt); })
    {
    }
}
