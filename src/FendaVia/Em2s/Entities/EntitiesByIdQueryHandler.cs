/*
 * Answers an id query by loading the entities with that id from the document repository, which
 * also scopes them to the current user and configuration version, and returns them as T in a
 * completed task.
 */
namespace FendaVia.Em2s.Entities;

internal class EntitiesByIdQueryHandler<T> : EntitiesQueryHandler<EntityByIdQuery<T>, T>
    where T : EntityBase
{
    private readonly IEntityDocumentRepository entityDocumentRepository;

    public EntitiesByIdQueryHandler(IEntityDocumentRepository entityDocumentRepository)
    {
        this.entityDocumentRepository = entityDocumentRepository;
    }

    protected override Task<IReadOnlyList<T>> HandleAsync(EntityByIdQuery<T> query)
    {
        // Cast, unlike OfType, throws if the stored entity with this id is not a T; no match gives
        // an empty array.
        var entities = this.entityDocumentRepository.GetById(query.Id)
                         .AsEnumerable()
                         .Cast<T>()
                         .ToArray();

        return Task.FromResult<IReadOnlyList<T>>(entities);
    }
}
