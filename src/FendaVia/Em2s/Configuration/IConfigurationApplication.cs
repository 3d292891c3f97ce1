namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The application services the configuration repositories and the entity hooks use.
/// </summary>
public interface IConfigurationApplication : IServiceProvider
{
}
