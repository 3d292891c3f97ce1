namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The configuration store of the non-stateless mode; it has an issue of its own.
/// </summary>
internal sealed class ConfigurationRepositoriesFactory : IConfigurationRepositoriesFactory
{
    public IConfigurationApplication Application => throw new NotImplementedException();

    public IConfigurationRepository CreateConfigurationRepository(ConfigurationVersion version)
    {
        throw new NotImplementedException();
    }

    public IConfigurationRepository CreateConfigurationRepositoryForAutoConfiguration(ConfigurationVersion version)
    {
        throw new NotImplementedException();
    }
}
