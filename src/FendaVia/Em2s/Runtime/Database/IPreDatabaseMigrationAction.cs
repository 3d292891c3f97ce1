namespace FendaVia.Em2s.Runtime.Database;

/// <summary>
/// An action run before the migration scripts.
/// </summary>
public interface IPreDatabaseMigrationAction
{
    Task ExecuteAsync(DatabaseMigrationContext context, CancellationToken cancellationToken);
}
