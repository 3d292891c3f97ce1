using Microsoft.Extensions.Configuration;

namespace FendaVia.Em2s.Runtime.Configuration;

public static class ConfigurationExtensions
{
    /// <summary>
    /// Whether configuration entities are kept in the document store.
    /// </summary>
    public static bool IsStateless(this IConfiguration configuration)
    {
        return configuration.GetValue<bool>("Stateless");
    }

    public static DatabaseType GetDatabaseType(this IConfiguration configuration)
    {
        return configuration.GetValue<DatabaseType>("DatabaseType");
    }
}
