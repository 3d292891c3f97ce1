/*
 * Carries the id, type and name of each updated entity for IEntitiesUpdated.
 */
namespace FendaVia.Em2s.Entities;

public sealed record EntitiesUpdatedInfo(IReadOnlyList<EntityEventInfo> Entities) : IEntitiesUpdated;
