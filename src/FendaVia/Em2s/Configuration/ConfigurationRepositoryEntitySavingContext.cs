namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Makes the saving context of each entity a repository saves.
/// </summary>
public class ConfigurationRepositoryEntitySavingContext(IConfigurationApplication application)
{
    public EntitySavingContext CreateContext(EntityBase entity, IConfigurationRepository repository)
    {
        return new EntitySavingContext(application, repository, entity);
    }
}
