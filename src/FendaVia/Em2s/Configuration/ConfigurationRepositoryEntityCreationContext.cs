namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Makes the creation context of each entity a repository creates.
/// </summary>
public class ConfigurationRepositoryEntityCreationContext(IConfigurationApplication application, IConfigurationRepository repository)
{
    public EntityCreationContext CreateContext(EntityBase entity)
    {
        return new EntityCreationContext(application, repository, entity);
    }
}
