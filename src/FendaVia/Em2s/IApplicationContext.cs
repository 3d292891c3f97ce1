using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// The configuration version the current work runs in.
/// </summary>
public interface IApplicationContext
{
    ConfigurationVersion Version { get; }
}
