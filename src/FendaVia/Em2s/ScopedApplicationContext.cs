/*
 * Holds one configuration context per scope; SetContext must run before Version is read, because
 * the field stays null until then.
 */
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

internal sealed class ScopedApplicationContext : IScopedApplicationContext
{
    private ConfigurationApplicationContext? context;

    public ConfigurationVersion Version => this.context!.Version;

    public void SetContext(ConfigurationApplicationContext context)
    {
        this.context = context;
    }
}
