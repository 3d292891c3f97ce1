/*
 * SQL Server access for migration: it reads a component's stored schema version, compares it with
 * the required version from the migration options, and runs scripts through SQL Server Management
 * Objects.
 */
namespace FendaVia.Em2s.Runtime.Database;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using MSSql = Microsoft.SqlServer.Management;
using RallaVikData = FendaVia.Em2s.Data;
using RallaVikDataSql = FendaVia.Em2s.Data.Sql;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal class Em2sSqlDatabase : IEm2sSqlDatabase
{
    private readonly DatabaseMigrationOptionCollection options;
    private readonly IConfiguration configuration;

    public Em2sSqlDatabase(IOptions<DatabaseMigrationOptionCollection> options, IConfiguration configuration)
    {
        this.options = options.Value;
        this.configuration = configuration;
    }

    public ComponentDatabaseVersion GetComponentDatabaseVersion(string componentName)
    {
        // SingleOrDefault throws if two options share the name; no match leads to the exception
        // below.
        var option = this.options.SingleOrDefault(a => a.ComponentName == componentName);
        if (option == null)
        {
            throw new MSSql.Common.InvalidArgumentException($"Unable to find the component {componentName} in the migration options. Make sure it was registered during application initialization");
        }

        var connectionString = this.configuration.GetConnectionString(option.ConnectionStringName);
        var db = new RallaVikDataSql.SqlDatabase(Microsoft.Data.SqlClient.SqlClientFactory.Instance, connectionString);
        var currentVersion = db.GetVersion(componentName);
        // Only a database newer than required fails here. Current 5 with required 4 throws, while
        // current 3 with required 4 returns an out-of-date version for the migrator to upgrade.
        if (currentVersion > option.RequiredVersion)
        {
            throw new RallaVikData.IncompatibleDatabaseVersionException($"The component '{componentName}' has an incorrect version on the database {db.Name} on server {db.ServerName}. Current version={currentVersion} Required version={option.RequiredVersion}");
        }

        return new ComponentDatabaseVersion(componentName, currentVersion, option.RequiredVersion);
    }

    public void CheckComponentsDatabaseVersion()
    {
        foreach (var option in this.options)
        {
            var name = option.ComponentName;
            var currentDatabaseVersion = this.GetComponentDatabaseVersion(name);
            // Stricter than the check above: any difference throws, so an older database fails
            // here too.
            if (currentDatabaseVersion.CurrentVersion != currentDatabaseVersion.RequiredVersion)
            {
                throw new RallaVikData.IncompatibleDatabaseVersionException($"The component '{name}' has an incorrect version. Current version={currentDatabaseVersion.CurrentVersion} Required version={currentDatabaseVersion.RequiredVersion}");
            }
        }
    }

    public void RunScript(string connectionString, string script)
    {
        using var connection = new Microsoft.Data.SqlClient.SqlConnection(connectionString);
        MSSql.Smo.Server srv = new MSSql.Smo.Server(new MSSql.Common.ServerConnection(connection));
        // SMO's ExecuteNonQuery splits the script on GO batch separators, which a plain SqlCommand
        // would reject.
        _ = srv.ConnectionContext.ExecuteNonQuery(script);
    }
}
