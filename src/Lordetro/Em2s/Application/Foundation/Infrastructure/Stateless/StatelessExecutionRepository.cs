/*
 * Copies the execution-persistable properties of runtime objects to and from an entity states
 * repository, keyed by each object's Id. Fill reads an object's stored states and writes them into
 * its properties, and Save reads those properties and writes them back as states. Each call opens
 * one service scope, resolves the repository there, and blocks on its async methods object by
 * object. For each CLR type, the property list and accessor delegates are built once from the
 * model metadata and then reused from the application state store.
 */
using Microsoft.Extensions.Caching.Memory;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.EntityStates;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Stateless
{
    internal sealed class StatelessExecutionRepository : IExecutionRepository
    {
        /// <summary>
        /// Region and prefix are both the class name, so a cache key looks like
        /// "StatelessExecutionRepository_" followed by the type's assembly-qualified name.
        /// </summary>
        private const string CacheRegion = nameof(StatelessExecutionRepository);
        private const string CacheKeyPrefix = nameof(StatelessExecutionRepository);

        private readonly IRootServiceProvider rootServiceProvider;
        private readonly IModelMetadata modelMetadata;
        private readonly ApplicationStateStore applicationStateStore;

        public StatelessExecutionRepository(
            IRootServiceProvider rootServiceProvider,
            IModelMetadata modelMetadata,
            ApplicationStateStore applicationStateStore)
        {
            this.rootServiceProvider = rootServiceProvider;
            this.modelMetadata = modelMetadata;
            this.applicationStateStore = applicationStateStore;
        }

        public void Fill(IEnumerable<IObjectBase> objects)
        {
            // One scope spans the whole batch, so every object in a call is read through the same
            // repository instance.
            this.rootServiceProvider.RunUnderServiceScope<IEntityStatesRepository>(repo =>
            {
                foreach (var objectBase in objects)
                {
                    var metadata = this.GetEntityPropertyMetadata(
                        this.modelMetadata.GetTypeMetadata(objectBase.GetType())
                    );

                    // Blocks until this object's states are loaded; only the properties in the
                    // cached metadata list are requested.
                    var entityStates = AsyncHelper.RunSynchronously(() =>
                        repo.GetStatesAsync(objectBase.Id, metadata.EntityProperties));

                    foreach (var (name, value) in entityStates)
                    {
                        // The setter is found by the returned state name; the dictionary indexer
                        // throws KeyNotFoundException for a name that is not one of the type's
                        // execution-persistable properties.
                        metadata.PropertySetters[name](objectBase, value);
                    }
                }
            });
        }

        public void Save(IEnumerable<IObjectBase> objects)
        {
            this.rootServiceProvider.RunUnderServiceScope<IEntityStatesRepository>(repo =>
            {
                foreach (var objectBase in objects)
                {
                    var metadata = this.GetEntityPropertyMetadata(
                        this.modelMetadata.GetTypeMetadata(objectBase.GetType())
                    );

                    // Each object's write is awaited before the next object is processed, so
                    // writes happen in enumeration order.
                    AsyncHelper.RunSynchronously(async () =>
                    {
                        // States follow the metadata property order; a type with no persistable
                        // properties still sends an empty array.
                        var states = metadata.EntityProperties
                            .Select(property => new EntityState(
                                property.Name,
                                metadata.PropertyGetters[property.Name](objectBase))
                            )
                            .ToArray();

                        await repo.SetStatesAsync(objectBase.Id, states);
                    });
                }
            });
        }

        private EntityPropertiesMetadata GetEntityPropertyMetadata(
            TypeMetadataBase entityType)
        {
            // Using the assembly-qualified name keeps same-named types from different assemblies
            // under separate entries.
            string key = $"{CacheKeyPrefix}_{entityType.ClrType.AssemblyQualifiedName}";
            // A cache hit returns the shared instance, so its lists and dictionaries are used by
            // every caller for this type.
            if (this.applicationStateStore.TryGetValue(
                    CacheRegion,
                    key,
                    out EntityPropertiesMetadata metadata))
            {
                return metadata;
            }

            var properties = new List<EntityProperty>();
            var propertyGetters = new Dictionary<string, Func<IObjectBase, object?>>();
            var propertySetters = new Dictionary<string, Action<IObjectBase, object?>>();
            // Only properties flagged IsExecutionPersistable are included, so Fill and Save never
            // touch other properties.
            foreach (var property in entityType.Properties.Where(p => p.IsExecutionPersistable))
            {
                properties.Add(new EntityProperty(
                    property.Name,
                    property.Type.ClrType
                ));

                // Each loop iteration has its own property variable, so each delegate calls the
                // accessor of its own property.
                propertyGetters[property.Name] = @object => property.GetValue(@object);
                propertySetters[property.Name] = (@object, value) => property.SetValue(@object, value);
            }

            metadata = new EntityPropertiesMetadata(
                properties,
                propertyGetters,
                propertySetters);

            // The metadata is stored once it is built, so later calls for the same type skip this
            // loop.
            this.applicationStateStore.Set(CacheRegion, key, metadata);

            return metadata;
        }

        /// <summary>
        /// Bundles the property descriptors with name-keyed getter and setter delegates, which are
        /// built together so that their keys match.
        /// </summary>
        private record EntityPropertiesMetadata(
            List<EntityProperty> EntityProperties,
            Dictionary<string, Func<IObjectBase, object?>> PropertyGetters,
            Dictionary<string, Action<IObjectBase, object?>> PropertySetters
        );
    }
}
