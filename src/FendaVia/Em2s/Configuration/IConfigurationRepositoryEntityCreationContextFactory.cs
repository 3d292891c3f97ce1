/*
 * Makes the creation context bound to one configuration repository.
 */
namespace FendaVia.Em2s.Configuration;

public interface IConfigurationRepositoryEntityCreationContextFactory
{
    ConfigurationRepositoryEntityCreationContext Create(IConfigurationRepository repository);
}
