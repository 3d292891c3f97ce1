/*
 * Shortcuts that build an ObjectCriteria for one id or for a set of types and pass it to
 * GetEntitiesByCriteria, so results get the same user and version scoping.
 */
namespace FendaVia.Em2s.Entities;

using System.Linq;

public static class EntityDocumentRepositoryExtensions
{
    public static IQueryable<EntityBase> GetById(this IEntityDocumentRepository entityDocumentRepository, Guid id)
    {
        var criteria = new ObjectCriteria { ObjectIds = { id } };
        return entityDocumentRepository.GetEntitiesByCriteria(criteria);
    }

    /// <summary>
    /// If no types are passed, Types stays empty and the repository takes its unfiltered LINQ path.
    /// </summary>
    public static IQueryable<EntityBase> GetByTypes(this IEntityDocumentRepository entityDocumentRepository, params Type[] types)
    {
        var criteria = new ObjectCriteria();
        criteria.Types.AddRange(types);
        return entityDocumentRepository.GetEntitiesByCriteria(criteria);
    }
}
