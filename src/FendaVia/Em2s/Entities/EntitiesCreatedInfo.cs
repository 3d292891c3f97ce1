/*
 * Carries the id, type and name of each created entity for IEntitiesCreated.
 */
namespace FendaVia.Em2s.Entities;

public sealed record EntitiesCreatedInfo(IReadOnlyList<EntityEventInfo> Entities) : IEntitiesCreated;
