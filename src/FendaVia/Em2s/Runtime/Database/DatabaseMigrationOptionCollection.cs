namespace FendaVia.Em2s.Runtime.Database;

using System.Collections.ObjectModel;

/// <summary>
/// The components whose database the migrator keeps up to date, in registration order. Empty by
/// default: an application adds its components with
/// <c>services.Configure&lt;DatabaseMigrationOptionCollection&gt;(c =&gt; c.Add(...))</c>.
/// </summary>
public class DatabaseMigrationOptionCollection : Collection<DatabaseMigrationOption>
{
}
