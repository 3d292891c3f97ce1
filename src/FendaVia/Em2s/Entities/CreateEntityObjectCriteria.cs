namespace FendaVia.Em2s.Entities;

/// <summary>
/// What to create: the entity type, optionally under a parent and with a name.
/// </summary>
public sealed record CreateEntityObjectCriteria(Type EntityType, Guid? ParentId = null, string? EntityName = null);
