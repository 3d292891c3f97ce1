/*
 * Returns each stored entity whose type is T, or a subtype that the model metadata knows, for the
 * current user and version, in a completed task.
 */
namespace FendaVia.Em2s.Entities;

internal class EntitiesByTypeQueryHandler<T> : EntitiesQueryHandler<EntitiesByTypeQuery<T>, T>
    where T : EntityBase
{
    private readonly IEntityDocumentRepository entityDocumentRepository;

    public EntitiesByTypeQueryHandler(IEntityDocumentRepository entityDocumentRepository)
    {
        this.entityDocumentRepository = entityDocumentRepository;
    }

    protected override Task<IReadOnlyList<T>> HandleAsync(EntitiesByTypeQuery<T> query)
    {
        // OfType drops any loaded object that is not a T instead of throwing.
        var entities = this.entityDocumentRepository.GetByTypes(typeof(T)).OfType<T>().ToArray();

        return Task.FromResult<IReadOnlyList<T>>(entities);
    }
}
