namespace FendaVia.Em2s.Data.Sql;

/// <summary>
/// The bulk edition over the non-stateless configuration store; it has an issue of its own.
/// </summary>
internal sealed class SqlBulkEditionHierarchyEntityProviderRepository : IBulkEditionHierarchyEntityProviderRepository
{
    public Task<BulkEditionDescendentEntitiesResponse> GetAllDescendentEntitiesIdsAsync(IEnumerable<Type> types, Guid? hierarchyEntityId, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }
}
