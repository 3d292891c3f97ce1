/*
 * Returns the ids of entities of the requested types. Either it takes every entity of those types,
 * or only those below a given hierarchy entity, found by walking parent links. For the hierarchy
 * case it loads entities once and builds a map from parent id to child entries. A local recursive
 * function then walks that map. The result comes back as an already completed task.
 */
using System;
using FendaVia.Em2s.Data;
using FendaVia.Em2s.Entities;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using FendaVia.Em2s;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Stateless
{
    [ExcludeFromCodeCoverage]
    public class StatelessBulkEditionHierarchyEntityProviderRepository : IBulkEditionHierarchyEntityProviderRepository
    {
        private readonly IEntityDocumentRepository _entityDocumentRepository;

        public StatelessBulkEditionHierarchyEntityProviderRepository(IEntityDocumentRepository entityDocumentRepository)
        {
            _entityDocumentRepository = entityDocumentRepository;
        }

        public Task<BulkEditionDescendentEntitiesResponse> GetAllDescendentEntitiesIdsAsync(IEnumerable<Type> types, Guid? hierarchyEntityId, CancellationToken cancellationToken)
        {
            // With no hierarchy entity the type lookup is delegated to the repository and no
            // parent traversal happens.
            if (!hierarchyEntityId.HasValue)
            {
                return Task.FromResult(new BulkEditionDescendentEntitiesResponse(_entityDocumentRepository.GetByTypes(types.ToArray()).Select(p => p.Id).ToArray()));
            }

            var entities = _entityDocumentRepository.GetEntitiesByCriteria(new ObjectCriteria());

            // Only IEntityBase entities with a ParentId are indexed; entities without a parent
            // appear solely as keys through their children.
            var childrenMap = entities
                .OfType<IEntityBase>()
                .Where(i => i.ParentId.HasValue)
                .GroupBy(e => e.ParentId!.Value)
                .ToDictionary(
                    g => g.Key,
                    g => g.Select(e => new EntityEntry { Id = e.Id, Type = e.GetType() }).ToList()
                );

            return Task.FromResult(new BulkEditionDescendentEntitiesResponse(
                GetAllChildren(hierarchyEntityId.Value)
                    .Where(o => types.Contains(o.Type))
                    .Select(p => p.Id)
                    .ToArray()));

            IEnumerable<EntityEntry> GetAllChildren(Guid parentId)
            {
                // Leaf entities have no map entry and end the recursion with an empty result.
                if (!childrenMap.TryGetValue(parentId, out var children))
                    return Array.Empty<EntityEntry>();

                // Direct children come first, then each child's subtree is appended: if A has
                // children B and C and B has child D, the walk from A yields B, C, D.
                var descendants = new List<EntityEntry>(children);
                foreach (var child in children)
                    descendants.AddRange(GetAllChildren(child.Id));

                return descendants.ToArray();
            }
        }

        /// <summary>
        /// Holds the id and the concrete type captured with GetType() when the map is built.
        /// </summary>
        private record EntityEntry
        {
            public Guid Id { get; init; }

            public required Type Type { get; init; }
        }
    }
}
