/*
 * Internal enum of database features, holding the single member DatabaseAutoMigration.
 */
namespace FendaVia.Em2s.Runtime.Database
{
    internal enum DatabaseFeatures
    {
        DatabaseAutoMigration
    }
}
