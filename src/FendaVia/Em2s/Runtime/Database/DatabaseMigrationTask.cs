/*
 * A startup task that runs the database migrator only while the DatabaseAutoMigration feature flag
 * is enabled; otherwise it returns without touching the database.
 */
namespace FendaVia.Em2s.Runtime.Database;

internal class DatabaseMigrationTask : IStartupTask
{
    private readonly IDatabaseMigrator databaseMigrator;
    private readonly Microsoft.FeatureManagement.IFeatureManager featureManager;

    public DatabaseMigrationTask(IDatabaseMigrator databaseMigrator, Microsoft.FeatureManagement.IFeatureManager featureManager)
    {
        this.databaseMigrator = databaseMigrator;
        this.featureManager = featureManager;
    }

    public string Name
    {
        get
        {
            return "Database migration";
        }
    }

    public bool RethrowException
    {
        get
        {
            // Always true: this task reports that its exceptions, such as a failed migration
            // script, are to be rethrown.
            return true;
        }
    }

    public async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // The flag is looked up by the enum member's name each time the task executes.
        if (await featureManager.IsEnabledAsync(nameof(DatabaseFeatures.DatabaseAutoMigration)))
        {
            await databaseMigrator.MigrateAsync(cancellationToken);
        }
    }
}
