using FendaVia.Em2s.Entities;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Reads and writes the configuration entities of one version for one user. Changes are kept
/// until <see cref="SaveChanges"/>.
/// </summary>
public interface IConfigurationRepository : IDisposable
{
    IEntityBase CreateEntity(CreateEntityObjectCriteria criteria);

    void Add(IEntityBase entity);

    void AddRange(IReadOnlyCollection<EntityBase> entities);

    void Update(IEntityBase entity);

    void Delete(EntityBase entity);

    void DeleteAll();

    void SaveChanges(ConfigurationRepositorySaveChangesOptions options);

    IEntityBase[] Get(ObjectCriteria criteria);

    TEntity ApplyCurrentValues<TEntity>(TEntity entity) where TEntity : EntityBase;
}
