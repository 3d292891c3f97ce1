// A stand-in for the platform's SQL-backed configuration store (the per-user UserObject and
// UserObjectProperty rows), which this code does not hold. It keeps the saved entities in memory
// for the life of the process: one store, shared by every repository it creates, with no split by
// version or user. It runs no entity hooks and publishes no events.
using System.Collections.Concurrent;

using Microsoft.Extensions.DependencyInjection;

using FendaVia.Em2s.Entities;

namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The configuration store of the non-stateless mode: every repository it creates works on its one
/// in-memory store.
/// </summary>
internal sealed class ConfigurationRepositoriesFactory : IConfigurationRepositoriesFactory
{
    private readonly IRootServiceProvider rootServiceProvider;
    private readonly ConcurrentDictionary<Guid, EntityBase> entities = new();

    public ConfigurationRepositoriesFactory(IRootServiceProvider rootServiceProvider)
    {
        this.rootServiceProvider = rootServiceProvider;
    }

    public IConfigurationApplication Application => this.rootServiceProvider.GetRequiredService<IConfigurationApplication>();

    /// <summary>
    /// The saved entities.
    /// </summary>
    internal ICollection<EntityBase> Entities => this.entities.Values;

    public IConfigurationRepository CreateConfigurationRepository(ConfigurationVersion version)
    {
        return new ConfigurationRepository(this.entities);
    }

    public IConfigurationRepository CreateConfigurationRepositoryForAutoConfiguration(ConfigurationVersion version)
    {
        return this.CreateConfigurationRepository(version);
    }

    /// <summary>
    /// Add, Update and Delete stay pending until SaveChanges, in the order they were made; AddRange
    /// writes at once.
    /// </summary>
    private sealed class ConfigurationRepository : IConfigurationRepository
    {
        private readonly ConcurrentDictionary<Guid, EntityBase> entities;
        private readonly List<(EntityBase Entity, Action<ConfigurationRepositorySaveChangesOptions, EntityBase> Apply)> pendingChanges = [];

        public ConfigurationRepository(ConcurrentDictionary<Guid, EntityBase> entities)
        {
            this.entities = entities;
        }

        public IEntityBase CreateEntity(CreateEntityObjectCriteria criteria)
        {
            var entity = (EntityBase)ReflectionHelper.InstantiateOrGetUninitialized(criteria.EntityType);
            entity.Id = Guid.NewGuid();

            if (criteria.ParentId is { } parentId)
            {
                entity.Parent = this.Get(parentId);
            }

            if (!string.IsNullOrEmpty(criteria.EntityName))
            {
                entity.Name = criteria.EntityName;
            }

            return entity;
        }

        public void Add(IEntityBase entity)
        {
            this.pendingChanges.Add(((EntityBase)entity, this.Saved((options, e) => options.OnEntityAdded(e))));
        }

        public void AddRange(IReadOnlyCollection<EntityBase> entities)
        {
            foreach (var entity in entities)
            {
                this.entities[entity.Id] = entity;
            }
        }

        public void Update(IEntityBase entity)
        {
            this.pendingChanges.Add(((EntityBase)entity, this.Saved((options, e) => options.OnEntityUpdated(e))));
        }

        public void Delete(EntityBase entity)
        {
            this.pendingChanges.Add((entity, (options, e) =>
            {
                this.entities.TryRemove(e.Id, out _);
                options.OnEntityDeleted(e);
            }));
        }

        public void DeleteAll()
        {
            foreach (var entity in this.entities.Values)
            {
                this.Delete(entity);
            }
        }

        public void SaveChanges(ConfigurationRepositorySaveChangesOptions options)
        {
            foreach (var (entity, apply) in this.pendingChanges)
            {
                apply(options, entity);
            }

            this.pendingChanges.Clear();
        }

        public IEntityBase[] Get(ObjectCriteria criteria)
        {
            return this.entities.Values
                .Where(e => criteria.ObjectIds.Count == 0 || criteria.ObjectIds.Contains(e.Id))
                .Where(e => criteria.Types.Count == 0 || criteria.Types.Any(type => type.IsInstanceOfType(e)))
                .Where(e => criteria.ParentCriteria is null || e.ParentId == criteria.ParentCriteria.ParentId)
                .Where(e => criteria.ReferenceId is not { } referenceId || e.GetObjectDependencyIds().Contains(referenceId))
                .Where(e => criteria.Conflicted is not { } conflicted || e.Conflicted == conflicted)
                .Where(e => criteria.Properties.All(property => Matches(e, property)))
                .ToArray<IEntityBase>();
        }

        public TEntity ApplyCurrentValues<TEntity>(TEntity entity) where TEntity : EntityBase
        {
            this.Update(entity);

            return entity;
        }

        public void Dispose()
        {
        }

        private Action<ConfigurationRepositorySaveChangesOptions, EntityBase> Saved(Action<ConfigurationRepositorySaveChangesOptions, EntityBase> callback)
        {
            return (options, entity) =>
            {
                this.entities[entity.Id] = entity;
                callback(options, entity);
            };
        }

        /// <summary>
        /// Equals compares the value, or the referenced id for an entity reference; Contains looks
        /// for the value in the property's text, ignoring case.
        /// </summary>
        private static bool Matches(EntityBase entity, ObjectPropertyCriteria criteria)
        {
            var value = entity.GetType().GetProperty(criteria.Name)?.GetValue(entity);

            if (criteria.IsEntityReference)
            {
                value = ((IEntityReference?)value)?.Id;
            }

            return criteria.Operator == ObjectPropertyOperatorCriteria.Contains
                ? value?.ToString()?.Contains(criteria.Value?.ToString() ?? string.Empty, StringComparison.OrdinalIgnoreCase) == true
                : Equals(value, criteria.Value);
        }
    }
}
