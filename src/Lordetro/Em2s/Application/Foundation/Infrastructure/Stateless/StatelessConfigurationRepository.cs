/*
 * Stores configuration entities as versioned rows in a Marten document store, for one
 * configuration version and one user. Writes are queued on a document session taken from a service
 * scope that the repository creates and owns. Every read opens its own query session and so sees
 * only committed rows, which is why the write methods check the session's pending changes to avoid
 * queuing the same entity twice. Update and Delete either overwrite or remove a row made by the
 * current version and user, or close the stored row with a copy ending at the current version.
 * SaveChanges runs the delete and save callbacks, commits, then runs the saved callbacks and
 * publishes events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Marten;
using Marten.Services;

using Microsoft.Extensions.DependencyInjection;

using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Metadata;

using Lordetro.Em2s.Bus;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Stateless;

internal sealed class StatelessConfigurationRepository : IConfigurationRepository
{
    private readonly IDocumentStore documentStore;
    private readonly IConfigurationApplication configurationApplication;
    private readonly IEntityExtensionService entityExtensionService;
    private readonly IInternalEventBus eventBus;
    private readonly IModelMetadata modelMetadata;
    /// <summary>
    /// Its Id is stamped as StartVersionId on new and open rows, and as EndVersionId on closing
    /// rows.
    /// </summary>
    private readonly ConfigurationVersion version;
    private readonly IConfigurationUserIdentityProvider configurationUserIdentityProvider;
    private readonly ConfigurationUser configurationUser;
    /// <summary>
    /// Owned by the repository: created in the constructor and disposed, after the session, in
    /// Dispose.
    /// </summary>
    private readonly IServiceScope scope;
    /// <summary>
    /// Unit of work for all writes, which reach the store only in SaveChanges; AddRange is the
    /// exception and writes through the store directly.
    /// </summary>
    private readonly IDocumentSession documentSession;
    private readonly IApplicationContext applicationContext;

    public StatelessConfigurationRepository(IRootServiceProvider rootServiceProvider
        , IDocumentStore documentStore
        , IConfigurationApplication configurationApplication
        , IEntityExtensionService entityExtensionService
        , IInternalEventBus eventBus
        , IModelMetadata modelMetadata
        , ConfigurationVersion version
        , ConfigurationUser configurationUser)
    {
        this.documentStore = documentStore;
        this.configurationApplication = configurationApplication;
        this.entityExtensionService = entityExtensionService;
        this.eventBus = eventBus;
        this.modelMetadata = modelMetadata;
        this.version = version;
        this.configurationUser = configurationUser;
        scope = rootServiceProvider.CreateScope();
        documentSession = scope.ServiceProvider.GetRequiredService<IDocumentSession>();

        // The scoped identity provider and application context are set here, before any Get runs,
        // because each Get passes them to its EntityDocumentRepository.
        var scopedConfigurationUserIdentityProvider = scope.ServiceProvider.GetRequiredService<IScopedConfigurationUserIdentityProvider>();
        scopedConfigurationUserIdentityProvider.SetUser(configurationUser);

        configurationUserIdentityProvider = scopedConfigurationUserIdentityProvider;

        var scopedApplicationContext = scope.ServiceProvider.GetRequiredService<IScopedApplicationContext>();
        scopedApplicationContext.SetContext(new ConfigurationApplicationContext(rootServiceProvider, version));

        applicationContext = scopedApplicationContext;
    }

    public IEntityBase CreateEntity(CreateEntityObjectCriteria criteria)
    {
        // CreateEntity only builds and initialises the entity and queues nothing, so the caller
        // passes the result to Add to store it.
        var entity = (EntityBase)ReflectionHelper.InstantiateOrGetUninitialized(criteria.EntityType);

        if (criteria.ParentId is { } parentId)
        {
            entity.Parent = this.Get(parentId);
        }

        if (!string.IsNullOrEmpty(criteria.EntityName))
        {
            entity.Name = criteria.EntityName;
        }


        // Attached properties are completed first, so Create runs on an entity that already has
        // them.
        this.entityExtensionService.CompleteAttachedProperties(entity);

        var entityCreationContext = configurationApplication.GetService<IConfigurationRepositoryEntityCreationContextFactory>()
            .Create(this)
            .CreateContext(entity);

        entity.Create(entityCreationContext);
        entity.SetServiceProvider(configurationApplication);

        return entity;
    }

    public void Add(IEntityBase entity)
    {
        ValidationHelper.IsNotNull(entity, nameof(entity));

        this.entityExtensionService.ExtendEntities(this, entity);

        var entityBase = (EntityBase)entity;
        // Each stored row gets its own DocumentId, while Id stays the entity's identity across
        // versions; the row starts in the current version and lists the ids it depends on.
        entityBase.DocumentId = Guid.NewGuid();
        entityBase.StartVersionId = version.Id;
        entityBase.ReferencesIds = entity.GetObjectDependencyIds().ToArray();
        entityBase.UserId = this.configurationUser.UserId;

        documentSession.Insert(entityBase);
    }

    public void AddRange(IReadOnlyCollection<EntityBase> entities)
    {
        foreach (var entityBase in entities)
        {
            entityBase.DocumentId = Guid.NewGuid();
            entityBase.StartVersionId = version.Id;
            entityBase.ReferencesIds = entityBase.GetObjectDependencyIds().ToArray();
            entityBase.UserId = this.configurationUser.UserId;
        }

        // Unlike Add, these rows are written straight away in batches of 1000 (2500 entities go in
        // three batches) outside the session. SaveChanges callbacks and events therefore do not
        // run for them, and ExtendEntities is not called.
        AsyncHelper.RunSynchronously(() => documentStore.BulkInsertAsync(entities, Weasel.Core.BulkInsertMode.InsertsOnly, 1000));
    }

    public void Update(IEntityBase entity)
    {
        ValidationHelper.IsNotNull(entity, nameof(entity));

        // An entity already queued for deletion in this session stays deleted and is not written
        // back.
        if (documentSession.PendingChanges.DeletionsFor<EntityBase>().Any(d => ((EntityBase)d.Document).Id == entity.Id))
        {
            return;
        }

        var entityBase = (EntityBase)entity;
        var entityReferences = entity.GetObjectDependencyIds().ToArray();
        // Get reads through a separate query session, so versionEntity is the committed row, not a
        // pending change.
        var versionEntity = this.Get(entity.Id);

        //The entity is the same version, so we overwrite the row
        if (versionEntity.StartVersionId == version.Id && versionEntity.UserId == configurationUser.UserId)
        {
            entityBase.StartVersionId = versionEntity.StartVersionId;
            entityBase.EndVersionId = versionEntity.EndVersionId;
            entityBase.UserId = versionEntity.UserId;
            entityBase.DocumentId = versionEntity.DocumentId;
            entityBase.ReferencesIds = entityReferences;
            entityBase.Conflicted = false;

            // The row keeps its stored DocumentId, so this replaces it instead of adding a row.
            documentSession.Update(entityBase);

            return;
        }

        // A pending insert for this id means the split below was already done in this session;
        // repeating it would queue a second closing row and a second open row.
        if (documentSession.PendingChanges.InsertsFor<EntityBase>().Any(d => d.Id == entity.Id))
        {
            return;
        }

        // Split: the committed row becomes a closing row ending at this version under a fresh
        // DocumentId, and the entity is inserted as a new open row. Example: a row created in
        // version A and updated in version B yields a closing row (start A, end B) and an open row
        // (start B, no end).
        versionEntity.EndVersionId = version.Id;
        versionEntity.UserId = this.configurationUser.UserId;
        versionEntity.DocumentId = Guid.NewGuid();

        documentSession.Insert(versionEntity);

        entityBase.StartVersionId = version.Id;
        entityBase.EndVersionId = null;
        entityBase.UserId = this.configurationUser.UserId;
        entityBase.DocumentId = Guid.NewGuid();
        entityBase.ReferencesIds = entityReferences;

        documentSession.Insert(entityBase);
    }

    public void Delete(EntityBase entity)
    {
        ValidationHelper.IsNotNull(entity, nameof(entity));
        ValidationHelper.IsValidId(entity.Id, nameof(entity.Id));

        //The entity is the same version, so we overwrite the row
        if (entity.StartVersionId == version.Id && entity.UserId == this.configurationUser.UserId)
        {
            // An entity already queued for deletion (an attached mapping found again from the entity
            // it attaches, say) is not deleted, nor cleaned up, twice.
            if (documentSession.PendingChanges.DeletionsFor<EntityBase>().Any(d => ((EntityBase)d.Document).Id == entity.Id))
            {
                return;
            }

            // A row made by this version and user is removed outright instead of being closed.
            documentSession.Delete(entity);
        }
        else
        {
            // A pending insert for this id means the entity was already versioned in this session.
            // An open row among them was left by an Update split: it is withdrawn, so that the
            // closing row deletes the entity. A closing row alone means the entity is already
            // deleted, so no second closing row is added and reference cleanup is also skipped.
            var pendingInserts = documentSession.PendingChanges.InsertsFor<EntityBase>().Where(d => d.Id == entity.Id).ToArray();

            if (pendingInserts.FirstOrDefault(d => !d.EndVersionId.HasValue) is { } openRow)
            {
                documentSession.Eject(openRow);
                this.UpdateReferencedEntitiesAndDeleteAttachedEntities(entity);

                return;
            }

            if (pendingInserts.Length != 0)
            {
                return;
            }

            // Otherwise the entity is closed by inserting a copy that ends at this version, which
            // leaves the earlier row in place.
            entity.EndVersionId = version.Id;
            entity.UserId = this.configurationUser.UserId;
            entity.DocumentId = Guid.NewGuid();

            documentSession.Insert(entity);
        }

        // References to the deleted entity are then cleared and its attached entities deleted,
        // which can call Delete and Update again within the same session.
        this.UpdateReferencedEntitiesAndDeleteAttachedEntities(entity);
    }

    public void DeleteAll()
    {
        // The entities the repository's user sees in its version are deleted one after the other:
        // Delete reads from and writes to the one session.
        this.Get(new ObjectCriteria()).Cast<EntityBase>().ToList().ForEach(this.Delete);
    }

    public void SaveChanges(ConfigurationRepositorySaveChangesOptions options)
    {
        ValidationHelper.IsNotNull(options, nameof(options));

        options.Progress.Report(0, ConfigurationUIResources.ApplyChanges);

        var progressAggregator = new ProgressAggregator(options.Progress);

        var updates = documentSession.PendingChanges.UpdatesFor<EntityBase>().ToArray();
        var inserts = documentSession.PendingChanges.InsertsFor<EntityBase>().ToArray();
        var deletions = documentSession.PendingChanges.DeletionsFor<EntityBase>().Select(d => (EntityBase)d.Document).ToArray();

        // Rows are split by EndVersionId. Open rows count as saved or updated, and every row with
        // an end version counts as deleted, whether it was queued as a deletion, an update or an
        // insert. An Update split therefore shows up as a deleted closing row plus a saved open
        // row.
        var updatedAndSavedEntities = updates.Where(e => !e.EndVersionId.HasValue).ToArray();
        var savedEntities = inserts.Where(e => !e.EndVersionId.HasValue).ToArray();
        var deletedEntities = deletions.Concat(updates.Where(e => e.EndVersionId != null))
            .Concat(inserts.Where(e => e.EndVersionId != null)).ToArray();

        // These callbacks run on the arrays taken above, before the commit. Changes they queue are
        // committed below but are not in those arrays, so they get no callbacks or events here.
        this.ExecuteEntityDeleteCallback(deletedEntities, options);
        this.ExecuteEntitySavingCallback(updatedAndSavedEntities.Concat(savedEntities).ToArray(), options, progressAggregator);

        AsyncHelper.RunSynchronously(() => documentSession.SaveChangesAsync());

        // These run only after the commit; if the commit throws, neither runs.
        this.ExecuteEntitySavedCallback(updatedAndSavedEntities, savedEntities, options);
        this.PublishEntitiesOperationEvent(savedEntities, updatedAndSavedEntities, deletedEntities);
    }

    public IEntityBase[] Get(ObjectCriteria criteria)
    {
        // Each call opens its own query session, disposed along with the repository, so results
        // reflect committed rows and not this repository's pending changes.
        using var repository = new EntityDocumentRepository(documentStore.QuerySession(), modelMetadata, applicationContext, configurationUserIdentityProvider);

        var result = repository.GetEntitiesByCriteria(criteria).AsEnumerable().Cast<IEntityBase>().ToArray();

        this.FillEntityReferencesProperties(result, criteria);

        return result;
    }

    public TEntity ApplyCurrentValues<TEntity>(TEntity entity) where TEntity : EntityBase
    {
        // Goes through Update, so the versioning rules apply, and returns the same instance.
        Update(entity);

        return entity;
    }

    public void Dispose()
    {
        // The session is disposed before the scope that resolved it.
        documentSession.Dispose();
        scope.Dispose();
    }

    /// <summary>
    /// Finds the entities that reference the given one. Attached-entity mappings among them are
    /// deleted and the entities they attach are collected. Other referencing entities have their
    /// references to it cleared and are updated. The collected entities are fetched and deleted
    /// last, which recurses into their own references.
    /// </summary>
    private void UpdateReferencedEntitiesAndDeleteAttachedEntities(IEntityBase entity)
    {
        var linkedEntities = new HashSet<Guid>();

        var referencesCriteria = new ObjectCriteria { ReferenceId = entity.Id };

        foreach (var linkedEntity in Get(referencesCriteria))
        {
            if (linkedEntity is AttachedEntityMapping attachedEntityMapping)
            {
                DeleteAttachedEntity(entity, attachedEntityMapping, linkedEntities);
                continue;
            }

            foreach (var reference in linkedEntity.GetEntityReferences(ConfigurationPersistableObjectVisitorContext.Instance))
            {
                UpdateReferencesOfEntity(entity, reference, linkedEntity);
            }
        }

        if (linkedEntities.Count == 0)
        {
            return;
        }

        var deleteAttachedEntitiesCriteria = new ObjectCriteria();

        deleteAttachedEntitiesCriteria.ObjectIds.AddRange(linkedEntities);

        foreach (var linkedEntity in Get(deleteAttachedEntitiesCriteria))
        {
            Delete((EntityBase)linkedEntity);
        }
    }

    private void DeleteAttachedEntity(IEntityBase entity, AttachedEntityMapping attachedEntityMapping, HashSet<Guid> linkedEntities)
    {
        // The entity being deleted is not collected again, so a mapping cannot lead back to it.
        if (attachedEntityMapping.AttachedEntityId is { } attachedEntityId && attachedEntityId != entity.Id)
        {
            linkedEntities.Add(attachedEntityId);
        }

        Delete(attachedEntityMapping);
    }

    private void UpdateReferencesOfEntity(IEntityBase entity, EntityReferenceProperty reference, IEntityBase referenceEntity)
    {
        // Only reference properties that point at the deleted entity are changed.
        if (reference.Reference?.Id != entity.Id)
        {
            return;
        }

        if (!TypeHelper.IsEntityCollection(reference.Property.PropertyType))
        {
            // A single reference is cleared by nulling both its Instance and its Id.
            var entityReference = (IEntityReference)ObjectHelper.GetPropertyValue(reference, referenceEntity, false);
            entityReference.Instance = null;
            entityReference.Id = null;
        }
        else
        {
            var collection = (IEntityCollection)ObjectHelper.GetPropertyValue(reference, referenceEntity, true);

            var entityReferenceToDelete = collection.EntityReferenceCollection.Cast<EntityReference>()
                .FirstOrDefault(e => e.Id == entity.Id);

            // With no matching entry nothing has changed, so Update is skipped.
            if (entityReferenceToDelete is null)
            {
                return;
            }

            collection.EntityReferenceCollection.Remove(entityReferenceToDelete);
        }

        // Update is called once for each matching reference. When one entity holds several such
        // references, the later calls in the same session take Update's pending-insert or
        // same-version path.
        this.Update(referenceEntity);
    }

    private void FillEntityReferencesProperties(IEntityBase[] result, ObjectCriteria? criteria)
    {
        // Nothing is filled when all five include flags are false.
        if (criteria is
            { IncludeEntityReferencesParentName: false,
              IncludeEntityReferencesName: false,
              IncludeEntityReferencesDescription: false,
              IncludeEntityReferencesMnemonic: false,
              IncludeEntityReferenceAdditionalInformation: false })
        {
            return;
        }

        var ids = new HashSet<Guid>();
        // For each referenced id, a multicast delegate seeded with a no-op collects one assignment
        // per reference. Example: two entities referencing X give dictionary[X] = no-op + assign1
        // + assign2, and the single fetched X fills both references.
        var dictionary = new Dictionary<Guid, Action<IEntityBase>>();

        foreach (var reference in result.SelectMany(entityBase => entityBase.GetEntityReferences(ConfigurationPersistableObjectVisitorContext.Instance)))
        {
            if (reference.Reference.Id is { } referenceId)
            {
                ids.Add(referenceId);

                if (!dictionary.TryGetValue(referenceId, out _))
                {
                    dictionary[referenceId] = _ => { };
                }

                dictionary[referenceId] += AssignReferenceProperty(reference, criteria);
            }
        }

        if (ids.Count == 0)
        {
            return;
        }

        var referencesCriteria = new ObjectCriteria();

        referencesCriteria.ObjectIds.AddRange(ids);

        // All referenced entities are fetched in one Get by id; the dictionary lookup expects
        // every returned id to be one of those requested.
        foreach (var referenceEntity in Get(referencesCriteria))
        {
            dictionary[referenceEntity.Id](referenceEntity);
        }
    }

    private static Action<IEntityBase> AssignReferenceProperty(EntityReferenceProperty reference, ObjectCriteria criteria)
    {
        return e =>
               {
                   var entityReference = (EntityReference)reference.Reference;

                   if (criteria.IncludeEntityReferencesDescription)
                   {
                       entityReference.Description = e.Description;
                   }

                   if (criteria.IncludeEntityReferencesMnemonic)
                   {
                       entityReference.Mnemonic = e.Mnemonic;
                   }

                   // The name is copied when names are requested, or when only parent names are
                   // requested and this reference is the ParentReference property.
                   if (criteria.IncludeEntityReferencesName || (criteria.IncludeEntityReferencesParentName && reference.Property.Name == nameof(IEntityBase.ParentReference)))
                   {
                       entityReference.Name = e.Name;
                   }

                   if (criteria.IncludeEntityReferenceAdditionalInformation)
                   {
                       entityReference.EntityReferenceAdditionalInformation = EntityReferenceAdditionalInformation.BuildAdditionalInformation(e);
                   }
               };
    }

    private void ExecuteEntitySavingCallback(EntityBase[] updatedAndSavedEntities, ConfigurationRepositorySaveChangesOptions options, ProgressAggregator progressAggregator)
    {
        if (updatedAndSavedEntities.Length == 0)
        {
            return;
        }

        // A context given in the options is used; otherwise one is built from the factory for this
        // repository.
        var context = options.Context ?? configurationApplication.GetService<IConfigurationRepositoryEntitySavingContextFactory>()
            .Create(this);

        var progress = progressAggregator.CreateSubProgress();
        progress.Report(0, ConfigurationUIResources.SavingEntities);

        for (var index = 0; index < updatedAndSavedEntities.Length; index++)
        {
            var entity = updatedAndSavedEntities[index];
            var entityContext = context.CreateContext(entity, this);

            entity.Save(entityContext);

            // Each entity must implement IAttachableEntity; its attached properties are saved with
            // the same context, after the entity itself.
            foreach (var property in ((IAttachableEntity)entity).AttachedProperties)
            {
                property.Save(entityContext);
            }

            // index counts from zero, so with four entities the loop reports 0 to 3 out of 4, and
            // the closing Report(Decimal.One) follows it.
            progress.Report(index, updatedAndSavedEntities.Length);
        }

        progress.Report(Decimal.One);
    }

    private void ExecuteEntitySavedCallback(EntityBase[] updatedEntities, EntityBase[] savedEntities, ConfigurationRepositorySaveChangesOptions options)
    {
        if (updatedEntities.Length == 0 && savedEntities.Length == 0)
        {
            return;
        }

        // Updated entities are handled before added ones; each gets OnSaved first, then the
        // matching options callback.
        var context = new EntitySavedContext(configurationApplication);

        foreach (var entity in updatedEntities)
        {
            entity.OnSaved(context);

            options.OnEntityUpdated(entity);
        }

        foreach (var entity in savedEntities)
        {
            entity.OnSaved(context);

            options.OnEntityAdded(entity);
        }
    }

    private void ExecuteEntityDeleteCallback(EntityBase[] deletions, ConfigurationRepositorySaveChangesOptions options)
    {
        if (deletions.Length == 0)
        {
            return;
        }

        var context = new EntityDeletionContext(configurationApplication);

        // Runs for hard deletions and for closing rows alike, before the commit.
        foreach (var entity in deletions)
        {
            entity.Delete(context);

            options.OnEntityDeleted(entity);
        }
    }

    private void PublishEntitiesOperationEvent(EntityBase[] savedEntities, EntityBase[] updatedEntities, EntityBase[] deletions)
    {
        // Events go out in the order created, deleted, updated, each awaited before the next; an
        // empty group publishes nothing.
        AsyncHelper.RunSynchronously(async () =>
                          {
                              if (savedEntities.Length != 0)
                              {
                                  await eventBus.PublishAndWaitAsync(GetEntityCreatedFrom(savedEntities));
                              }

                              if (deletions.Length != 0)
                              {
                                  await eventBus.PublishAndWaitAsync(GetEntityDeletedFrom(deletions));
                              }

                              if (updatedEntities.Length != 0)
                              {
                                  await eventBus.PublishAndWaitAsync(GetEntityUpdatedFrom(updatedEntities));
                              }
                          });
    }

    private static IEntitiesCreated GetEntityCreatedFrom(EntityBase[] entityBases)
    {
        return new EntitiesCreatedInfo(entityBases.Select(e => new EntityEventInfo(e)).ToArray());
    }

    private static IEntitiesDeleted GetEntityDeletedFrom(EntityBase[] entityBases)
    {
        return new EntitiesDeletedInfo(entityBases.Select(e => new EntityEventInfo(e)).ToArray());
    }

    private static IEntitiesUpdated GetEntityUpdatedFrom(EntityBase[] entityBases)
    {
        return new EntitiesUpdatedInfo(entityBases.Select(e => new EntityEventInfo(e)).ToArray());
    }
}
