/*
 * Passes each service lookup of the configuration layer straight to the root service provider it
 * was built with, adding no resolution logic of its own.
 */
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Resolves from the root provider.
/// </summary>
internal sealed class ConfigurationApplication : IConfigurationApplication
{
    private readonly IRootServiceProvider rootServiceProvider;

    public ConfigurationApplication(IRootServiceProvider rootServiceProvider)
    {
        this.rootServiceProvider = rootServiceProvider;
    }

    public object? GetService(Type serviceType)
    {
        return this.rootServiceProvider.GetService(serviceType);
    }
}
