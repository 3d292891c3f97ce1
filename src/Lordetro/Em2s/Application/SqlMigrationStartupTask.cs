using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.TasksHistory;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

/// <summary>
/// Defines the <see cref="SqlMigrationStartupTask" />.
/// </summary>
[ExcludeFromCodeCoverage]
internal class SqlMigrationStartupTask(IConfiguration configuration, Em2sRuntimeOptions runtimeOptions, ILogger<SqlMigrationStartupTask> logger, IRootServiceProvider serviceProvider) : MigrationStartupTaskBase(logger), IStartupTask
{
    private readonly IConfiguration configuration = configuration;
    private readonly Em2sRuntimeOptions runtimeOptions = runtimeOptions;
    private readonly ILogger<SqlMigrationStartupTask> logger = logger;
    private readonly IRootServiceProvider serviceProvider = serviceProvider;

    /// <summary>
    /// Gets the Name.
    /// </summary>
    public string Name => nameof(SqlMigrationStartupTask);

    /// <summary>
    /// Gets a value indicating whether RethrowException.
    /// </summary>
    public bool RethrowException => true;

    /// <inheritdoc />
    public async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Exceptions below are logged by message and rethrown, so a failed migration stops
        // startup, matching RethrowException.
        try
        {
            // TasksHistory database
            // When we are working with multidb, the database name is the same of the data database.

            using IServiceScope scope = serviceProvider.CreateScope();
            // The connection string is parsed in SQL Server format. Its InitialCatalog names the
            // tasks history database, the same database as the data.
            SqlConnectionStringBuilder connectionStringBuilder = new (configuration.GetConnectionString(runtimeOptions.ConnectionStringName));
            string database = connectionStringBuilder.InitialCatalog;

            await MigrateContext<SqlTasksHistoryContext>(scope, database, cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogError(e.Message);
            throw;
        }
    }
}
