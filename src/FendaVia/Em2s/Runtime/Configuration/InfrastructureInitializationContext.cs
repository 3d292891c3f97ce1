using Microsoft.EntityFrameworkCore;

namespace FendaVia.Em2s.Runtime.Configuration;

/// <summary>
/// The relational database the repositories are registered for, and how their contexts are built.
/// </summary>
public class InfrastructureInitializationContext
{
    public InfrastructureInitializationContext(DatabaseType type, string connectionString, Action<DbContextOptionsBuilder> contextBuilderAction)
    {
        this.Type = type;
        this.ConnectionString = connectionString;
        this.ContextBuilderAction = contextBuilderAction;
    }

    public DatabaseType Type { get; }

    public string ConnectionString { get; }

    public Action<DbContextOptionsBuilder> ContextBuilderAction { get; }
}
