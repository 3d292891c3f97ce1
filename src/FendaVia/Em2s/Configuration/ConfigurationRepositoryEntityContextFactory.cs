/*
 * Builds both the creation and the saving context from one shared configuration application, so
 * both kinds of context share the same services. Each call returns a new context.
 */
namespace FendaVia.Em2s.Configuration;

internal sealed class ConfigurationRepositoryEntityContextFactory : IConfigurationRepositoryEntityCreationContextFactory, IConfigurationRepositoryEntitySavingContextFactory
{
    private readonly IConfigurationApplication application;

    public ConfigurationRepositoryEntityContextFactory(IConfigurationApplication application)
    {
        this.application = application;
    }

    /// <summary>
    /// The creation context keeps the repository given here and hands it to every entity context it
    /// makes.
    /// </summary>
    ConfigurationRepositoryEntityCreationContext IConfigurationRepositoryEntityCreationContextFactory.Create(IConfigurationRepository repository)
    {
        return new ConfigurationRepositoryEntityCreationContext(this.application, repository);
    }

    /// <summary>
    /// The repository argument is not kept here. The saving context takes the repository again for
    /// each entity in its CreateContext.
    /// </summary>
    ConfigurationRepositoryEntitySavingContext IConfigurationRepositoryEntitySavingContextFactory.Create(IConfigurationRepository repository)
    {
        return new ConfigurationRepositoryEntitySavingContext(this.application);
    }
}
