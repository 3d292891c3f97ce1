// A stand-in for the bulk edition over the platform's SQL-backed configuration store, which this
// code does not hold. It answers from the entities saved in the in-memory stand-in
// ConfigurationRepositoriesFactory.
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s.Data.Sql;

/// <summary>
/// With no hierarchy node, the ids of every entity of the given types, subtypes included; with a
/// node, its strict descendants whose exact type is listed.
/// </summary>
internal sealed class SqlBulkEditionHierarchyEntityProviderRepository : IBulkEditionHierarchyEntityProviderRepository
{
    private readonly ConfigurationRepositoriesFactory configurationRepositoriesFactory;

    public SqlBulkEditionHierarchyEntityProviderRepository(IConfigurationRepositoriesFactory configurationRepositoriesFactory)
    {
        this.configurationRepositoriesFactory = (ConfigurationRepositoriesFactory)configurationRepositoriesFactory;
    }

    public Task<BulkEditionDescendentEntitiesResponse> GetAllDescendentEntitiesIdsAsync(IEnumerable<Type> types, Guid? hierarchyEntityId, CancellationToken cancellationToken)
    {
        var entities = this.configurationRepositoriesFactory.Entities.ToArray();

        var found = hierarchyEntityId is { } nodeId
            ? Descendants(nodeId).Where(e => types.Contains(e.GetType()))
            : entities.Where(e => types.Any(type => type.IsInstanceOfType(e)));

        return Task.FromResult(new BulkEditionDescendentEntitiesResponse(found.Select(e => e.Id).ToArray()));

        IEnumerable<EntityBase> Descendants(Guid parentId)
        {
            return entities.Where(e => e.ParentId == parentId).SelectMany(e => Descendants(e.Id).Prepend(e));
        }
    }
}
