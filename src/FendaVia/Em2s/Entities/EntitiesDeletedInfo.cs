/*
 * Carries the id, type and name of each deleted entity for IEntitiesDeleted.
 */
namespace FendaVia.Em2s.Entities;

public sealed record EntitiesDeletedInfo(IReadOnlyList<EntityEventInfo> Entities) : IEntitiesDeleted;
