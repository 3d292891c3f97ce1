/*
 * Lists the entities of the query's types under a given parent. It builds an ObjectCriteria and
 * runs it through the document repository.
 */
namespace FendaVia.Em2s.Entities;

internal class EntitiesHierarchyQueryHandler : EntitiesQueryHandler<EntitiesHierarchyQuery>
{
    private readonly IEntityDocumentRepository entityDocumentRepository;

    public EntitiesHierarchyQueryHandler(IEntityDocumentRepository entityDocumentRepository)
    {
        this.entityDocumentRepository = entityDocumentRepository;
    }

    protected override Task<IReadOnlyList<IEntityBase>> HandleAsync(EntitiesHierarchyQuery query)
    {
        var criteria = new ObjectCriteria();
        criteria.Types.AddRange(query.EntityTypes);
        criteria.WithParent(query.ParentEntityId);

        // ToArray runs the query here, so the completed task holds materialized results and not a
        // deferred IQueryable.
        return Task.FromResult<IReadOnlyList<IEntityBase>>(entityDocumentRepository.GetEntitiesByCriteria(criteria).ToArray());
    }
}
