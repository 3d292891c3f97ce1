/*
 * Brings each registered database component up to its required version in ordered phases. It first
 * reads every component's current and required version into a DatabaseMigrationContext. It then
 * runs the pre-migration actions, the embedded script of each out-of-date component against that
 * component's connection string, and the post-migration actions, all sharing that context.
 * Cancellation is checked only between items; a cancelled phase stops without throwing, and each
 * later phase checks the token again.
 */
namespace FendaVia.Em2s.Runtime.Database;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

internal class DatabaseMigrator : IDatabaseMigrator
{
    private readonly IConfiguration configuration;
    private readonly ILogger<DatabaseMigrator> logger;
    private readonly IEm2sSqlDatabase em2sDatabase;
    private readonly DatabaseMigrationOptionCollection options;
    private readonly IEnumerable<IPreDatabaseMigrationAction> preDatabaseMigrationActions;
    private readonly IEnumerable<IPostDatabaseMigrationAction> postDatabaseMigrationActions;

    public DatabaseMigrator(
        IConfiguration configuration,
        ILogger<DatabaseMigrator> logger,
        IEm2sSqlDatabase em2sDatabase,
        IOptions<DatabaseMigrationOptionCollection> options,
        IEnumerable<IPreDatabaseMigrationAction> preDatabaseMigrationActions,
        IEnumerable<IPostDatabaseMigrationAction> postDatabaseMigrationActions)
    {
        this.configuration = configuration;
        this.logger = logger;
        this.em2sDatabase = em2sDatabase;
        // One options collection drives both the version reading and the script runs, in its own
        // order.
        this.options = options.Value;
        this.preDatabaseMigrationActions = preDatabaseMigrationActions;
        this.postDatabaseMigrationActions = postDatabaseMigrationActions;
    }

    public async Task MigrateAsync(CancellationToken cancellationToken)
    {
        // The context is built once and is not re-read after the scripts run.
        var migrationContext = BuildDatabaseMigrationContext(cancellationToken);

        await ExecutePreMigrationActions(migrationContext, cancellationToken);

        // Synchronous: each script blocks until SQL Server finishes it.
        RunMigrationScripts(migrationContext, cancellationToken);

        await ExecutePostMigrationActions(migrationContext, cancellationToken);
    }

    private DatabaseMigrationContext BuildDatabaseMigrationContext(CancellationToken cancellationToken)
    {
        List<ComponentDatabaseVersion> componentDatabaseVersions = new();

        foreach (var option in options)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                this.logger.LogWarning("Migration tasks cancelled...");
                // break rather than return: the context keeps only the components read so far.
                break;
            }

            // With Em2sSqlDatabase, this throws for an unknown component or a database newer than
            // required, which ends the migration before any action or script runs.
            var databaseVersion = this.em2sDatabase.GetComponentDatabaseVersion(option.ComponentName);

            if (databaseVersion.IsUpToDate)
            {
                this.logger.LogInformation("Database component {ComponentName} is up to date: {RequiredVersion}", databaseVersion.ComponentName, databaseVersion.RequiredVersion);
            }
            else
            {
                this.logger.LogInformation("Database component {ComponentName} is out of date: {CurrentVersion} [{RequiredVersion}]", databaseVersion.ComponentName, databaseVersion.CurrentVersion, databaseVersion.RequiredVersion);
            }
            componentDatabaseVersions.Add(databaseVersion);
        }

        return new(componentDatabaseVersions);
    }

    private void RunMigrationScripts(DatabaseMigrationContext context, CancellationToken cancellationToken)
    {
        // When the context reports every component up to date, no script is loaded.
        if (context.IsUpToDate)
        {
            this.logger.LogWarning("All components are up to date, no migration needed.");
            return;
        }

        foreach (var option in options)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                this.logger.LogWarning("Migration tasks cancelled...");
                return;
            }

            var componentDatabaseVersion = context.GetComponentDatabaseVersion(option.ComponentName);
            if (!componentDatabaseVersion.IsUpToDate)
            {
                this.logger.LogWarning("Running {ComponentName} database migration script {MigrationScriptName}. [{RequiredVersion}]", option.ComponentName, option.MigrationScriptName, componentDatabaseVersion.RequiredVersion);

                // The script comes from the assembly of the option's marker type. A missing
                // resource throws and stops the remaining components, while scripts already run
                // stay applied.
                string script = option.TypeInAssemblyContainingEmbeddedScript.Assembly.GetDatabaseScriptContent(option.MigrationScriptName);
                // Each component can target its own database through its connection string name.
                var connectionString = this.configuration.GetConnectionString(option.ConnectionStringName);
                this.em2sDatabase.RunScript(connectionString, script);
                this.logger.LogInformation("{ComponentName} database migration script {MigrationScriptName} completed. [{RequiredVersion}]", option.ComponentName, option.MigrationScriptName, componentDatabaseVersion.RequiredVersion);
            }
        }
    }

    private async Task ExecutePreMigrationActions(DatabaseMigrationContext context, CancellationToken cancellationToken)
    {
        foreach (var action in this.preDatabaseMigrationActions)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                this.logger.LogWarning("Migration tasks cancelled...");
                return;
            }
            // Actions run one at a time in injected order; an exception from one stops the rest
            // and the whole migration.
            await action.ExecuteAsync(context, cancellationToken);
        }
    }

    private async Task ExecutePostMigrationActions(DatabaseMigrationContext context, CancellationToken cancellationToken)
    {
        foreach (var action in this.postDatabaseMigrationActions)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                this.logger.LogWarning("Migration tasks cancelled...");
                return;
            }
            await action.ExecuteAsync(context, cancellationToken);
        }
    }
}
