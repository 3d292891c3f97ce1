namespace FendaVia.Em2s.Configuration;

/// <summary>
/// How a save reports its progress, the saving context to use instead of the default one, and the
/// callbacks run for each entity added, updated or deleted.
/// </summary>
public class ConfigurationRepositorySaveChangesOptions
{
    public ProgressReporter Progress { get; init; } = new();

    public ConfigurationRepositoryEntitySavingContext? Context { get; init; }

    public event Action<EntityBase>? EntityAdded;

    public event Action<EntityBase>? EntityUpdated;

    public event Action<EntityBase>? EntityDeleted;

    public void OnEntityAdded(EntityBase entity)
    {
        this.EntityAdded?.Invoke(entity);
    }

    public void OnEntityUpdated(EntityBase entity)
    {
        this.EntityUpdated?.Invoke(entity);
    }

    public void OnEntityDeleted(EntityBase entity)
    {
        this.EntityDeleted?.Invoke(entity);
    }
}
