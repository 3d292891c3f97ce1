namespace FendaVia.Em2s.Runtime.Database;

/// <summary>
/// The version of a component's database and the version the component requires.
/// </summary>
public record ComponentDatabaseVersion(string ComponentName, int CurrentVersion, int RequiredVersion)
{
    /// <summary>
    /// Gets whether the database needs no migration.
    /// </summary>
    public bool IsUpToDate => this.CurrentVersion >= this.RequiredVersion;
}
