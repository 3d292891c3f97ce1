namespace FendaVia.Em2s.Runtime.Database;

/// <summary>
/// One component's migration settings.
/// </summary>
public class DatabaseMigrationOption
{
    /// <summary>
    /// Gets or sets the component name, unique among the options.
    /// </summary>
    public string ComponentName { get; set; }

    /// <summary>
    /// Gets or sets the name of the connection string of the component's database.
    /// </summary>
    public string ConnectionStringName { get; set; }

    /// <summary>
    /// Gets or sets the name that the embedded migration script's resource name ends with.
    /// </summary>
    public string MigrationScriptName { get; set; }

    /// <summary>
    /// Gets or sets the database version the component requires.
    /// </summary>
    public int RequiredVersion { get; set; }

    /// <summary>
    /// Gets or sets a type of the assembly that embeds the migration script.
    /// </summary>
    public Type TypeInAssemblyContainingEmbeddedScript { get; set; }
}
