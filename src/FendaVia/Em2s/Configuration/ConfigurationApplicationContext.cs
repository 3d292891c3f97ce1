namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The application context of work done in one configuration version.
/// </summary>
public sealed class ConfigurationApplicationContext : IApplicationContext
{
    public ConfigurationApplicationContext(IRootServiceProvider rootServiceProvider, ConfigurationVersion version)
    {
        this.RootServiceProvider = rootServiceProvider;
        this.Version = version;
    }

    public IRootServiceProvider RootServiceProvider { get; }

    public ConfigurationVersion Version { get; }
}
