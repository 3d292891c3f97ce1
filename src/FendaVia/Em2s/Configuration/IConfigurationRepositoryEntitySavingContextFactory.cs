/*
 * Makes the saving context used when a configuration repository saves.
 */
namespace FendaVia.Em2s.Configuration;

public interface IConfigurationRepositoryEntitySavingContextFactory
{
    ConfigurationRepositoryEntitySavingContext Create(IConfigurationRepository repository);
}
