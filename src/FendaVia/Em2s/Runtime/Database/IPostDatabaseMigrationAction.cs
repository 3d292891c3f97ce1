namespace FendaVia.Em2s.Runtime.Database;

/// <summary>
/// An action run after the migration scripts; it sees the versions read before them.
/// </summary>
public interface IPostDatabaseMigrationAction
{
    Task ExecuteAsync(DatabaseMigrationContext context, CancellationToken cancellationToken);
}
