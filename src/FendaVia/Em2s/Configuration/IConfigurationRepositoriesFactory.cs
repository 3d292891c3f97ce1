namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Creates the configuration repositories of a version.
/// </summary>
public interface IConfigurationRepositoriesFactory
{
    IConfigurationApplication Application { get; }

    IConfigurationRepository CreateConfigurationRepository(ConfigurationVersion version);

    IConfigurationRepository CreateConfigurationRepositoryForAutoConfiguration(ConfigurationVersion version);
}
