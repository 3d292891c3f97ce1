namespace FendaVia.Em2s.Data.Sql;

using System.Data.Common;
using System.Globalization;

/// <summary>
/// A SQL Server database reached through a provider factory. Each component's schema version is a
/// row of dbo.ComponentVersion (ComponentName, Version), written by the component's own migration
/// script.
/// </summary>
internal class SqlDatabase
{
    /// <summary>
    /// A database without the table, or without the component's row, is at version 0.
    /// </summary>
    private const string GetVersionSql =
        """
        IF OBJECT_ID(N'dbo.ComponentVersion', N'U') IS NULL
            SELECT 0
        ELSE
            SELECT ISNULL((SELECT [Version] FROM dbo.ComponentVersion WHERE ComponentName = @ComponentName), 0)
        """;

    private readonly DbProviderFactory factory;
    private readonly string connectionString;

    public SqlDatabase(DbProviderFactory factory, string connectionString)
    {
        this.factory = factory;
        this.connectionString = connectionString;
    }

    /// <summary>
    /// Gets the database name of the connection string.
    /// </summary>
    public string Name
    {
        get
        {
            using var connection = this.CreateConnection();
            return connection.Database;
        }
    }

    /// <summary>
    /// Gets the server (data source) of the connection string.
    /// </summary>
    public string ServerName
    {
        get
        {
            using var connection = this.CreateConnection();
            return connection.DataSource;
        }
    }

    public int GetVersion(string componentName)
    {
        using var connection = this.CreateConnection();
        connection.Open();

        using var command = connection.CreateCommand();
        command.CommandText = GetVersionSql;
        var parameter = command.CreateParameter();
        parameter.ParameterName = "@ComponentName";
        parameter.Value = componentName;
        command.Parameters.Add(parameter);

        return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
    }

    private DbConnection CreateConnection()
    {
        var connection = this.factory.CreateConnection()!;
        connection.ConnectionString = this.connectionString;
        return connection;
    }
}
