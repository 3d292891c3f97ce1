namespace FendaVia.Em2s.Data;

/// <summary>
/// Finds the entities a bulk edition applies to.
/// </summary>
public interface IBulkEditionHierarchyEntityProviderRepository
{
    Task<BulkEditionDescendentEntitiesResponse> GetAllDescendentEntitiesIdsAsync(IEnumerable<Type> types, Guid? hierarchyEntityId, CancellationToken cancellationToken);
}
