using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// The application context of a service scope, set once the scope knows its version.
/// </summary>
public interface IScopedApplicationContext : IApplicationContext
{
    void SetContext(ConfigurationApplicationContext context);
}
