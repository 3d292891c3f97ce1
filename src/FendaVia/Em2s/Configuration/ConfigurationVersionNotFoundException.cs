using FendaVia.Em2s.Data;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Thrown when a configuration version does not exist.
/// </summary>
public class ConfigurationVersionNotFoundException : ObjectNotFoundException
{
    public ConfigurationVersionNotFoundException(string message)
        : base(message)
    {
    }
}
