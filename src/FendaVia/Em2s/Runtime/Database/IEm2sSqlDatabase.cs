namespace FendaVia.Em2s.Runtime.Database;

/// <summary>
/// Reads the components' database versions and runs their migration scripts.
/// </summary>
internal interface IEm2sSqlDatabase
{
    ComponentDatabaseVersion GetComponentDatabaseVersion(string componentName);

    void RunScript(string connectionString, string script);
}
