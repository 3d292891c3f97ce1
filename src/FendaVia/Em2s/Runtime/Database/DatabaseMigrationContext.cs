namespace FendaVia.Em2s.Runtime.Database;

/// <summary>
/// The component versions read once before a migration, shared by the pre actions, the scripts
/// and the post actions.
/// </summary>
public class DatabaseMigrationContext
{
    private readonly IReadOnlyList<ComponentDatabaseVersion> componentDatabaseVersions;

    public DatabaseMigrationContext(IReadOnlyList<ComponentDatabaseVersion> componentDatabaseVersions)
    {
        this.componentDatabaseVersions = componentDatabaseVersions;
    }

    /// <summary>
    /// Gets whether every component read is up to date.
    /// </summary>
    public bool IsUpToDate => this.componentDatabaseVersions.All(v => v.IsUpToDate);

    /// <summary>
    /// Throws when the component was not read.
    /// </summary>
    public ComponentDatabaseVersion GetComponentDatabaseVersion(string componentName)
    {
        return this.componentDatabaseVersions.Single(v => v.ComponentName == componentName);
    }
}
