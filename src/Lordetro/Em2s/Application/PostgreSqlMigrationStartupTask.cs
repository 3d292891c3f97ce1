/*
 * Brings the application's PostgreSQL schema up to date. Inside one service scope it hands each EF
 * context type, with the database name from the configured connection string, to the inherited
 * MigrateContext in a fixed order. In stateless mode it then does the same for the time-series
 * dependencies context and has the Marten document store apply its configured schema. Each step is
 * awaited before the next starts, and the scope is disposed when ExecuteAsync returns.
 */
using Marten;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Npgsql;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Configuration;
using Lordetro.Em2s.Application.ConnectorStatus;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.EntityComment;
using Lordetro.Em2s.Application.EntityStates;
using Lordetro.Em2s.Application.MessageArea;
using Lordetro.Em2s.Application.Settings;
using Lordetro.Em2s.Application.TasksHistory;
using Lordetro.Em2s.Application.TimeSeriesDependencies;
using Lordetro.Em2s.Application.Workspace;

namespace Lordetro.Em2s.Application;

/// <summary>
/// Defines the <see cref="PostgreSqlMigrationStartupTask" />: migrates every PostgreSQL context
/// and, in stateless mode, creates the document store's tables.
/// </summary>
internal class PostgreSqlMigrationStartupTask(IConfiguration configuration, Em2sRuntimeOptions runtimeOptions, ILogger<PostgreSqlMigrationStartupTask> logger, IRootServiceProvider serviceProvider) : MigrationStartupTaskBase(logger), IStartupTask
{
    /// <summary>
    /// These fields are kept from the primary constructor. The configuration supplies the
    /// connection string and the stateless flag, the runtime options supply the connection string
    /// name, and the root provider creates the scope.
    /// </summary>
    private readonly IConfiguration configuration = configuration;
    private readonly Em2sRuntimeOptions runtimeOptions = runtimeOptions;
    private readonly IRootServiceProvider serviceProvider = serviceProvider;

    /// <summary>
    /// Gets the Name.
    /// </summary>
    public string Name => nameof(PostgreSqlMigrationStartupTask);

    /// <summary>
    /// Gets a value indicating whether RethrowException.
    /// </summary>
    public bool RethrowException => true;

    /// <inheritdoc />
    public async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        using IServiceScope scope = serviceProvider.CreateScope();
        // Npgsql parses the connection string named by runtimeOptions.ConnectionStringName, and
        // only its Database part is kept. That one name goes to every MigrateContext call below.
        string database = new NpgsqlConnectionStringBuilder(configuration.GetConnectionString(runtimeOptions.ConnectionStringName)).Database!;

        // The twelve contexts from here on are handed to MigrateContext in either mode. They run
        // one after another in this order, all resolved from the same scope.
        await MigrateContext<AnalyticViewContext>(scope, database, cancellationToken);
        await MigrateContext<UserSettingsContext>(scope, database, cancellationToken);
        await MigrateContext<DashboardDbContext>(scope, database, cancellationToken);
        await MigrateContext<DbAuditLogContext>(scope, database, cancellationToken);
        await MigrateContext<DbAuthorizationContext>(scope, database, cancellationToken);
        await MigrateContext<EntityCommentContext>(scope, database, cancellationToken);
        await MigrateContext<EntityStatesContext>(scope, database, cancellationToken);
        await MigrateContext<ConnectorStatusDbContext>(scope, database, cancellationToken);
        await MigrateContext<MessageAreaUserMessageNotificationContext>(scope, database, cancellationToken);
        await MigrateContext<MessageAreaSystemMessageNotificationContext>(scope, database, cancellationToken);
        await MigrateContext<PostgresConfigurationDatabaseContext>(scope, database, cancellationToken);
        await MigrateContext<PostgresTasksHistoryContext>(scope, database, cancellationToken);

        // The dependencies context and the document store exist only in stateless mode; the store
        // never creates its tables at run time, so they are made here.
        if (configuration.IsStateless())
        {
            // Runs only after all twelve contexts above have been awaited.
            await MigrateContext<TimeSeriesDependenciesContext>(scope, database, cancellationToken);
            // Marten's ApplyAllConfiguredChangesToDatabaseAsync creates or updates the database
            // objects for the store's configured documents. The store comes from the same scope as
            // the contexts.
            await scope.ServiceProvider.GetRequiredService<IDocumentStore>().Storage.ApplyAllConfiguredChangesToDatabaseAsync();
        }
    }
}
