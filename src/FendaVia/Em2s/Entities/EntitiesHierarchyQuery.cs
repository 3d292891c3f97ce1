namespace FendaVia.Em2s.Entities;

/// <summary>
/// The children of a parent (the root entities for null), of the given types or of any type when
/// none is given.
/// </summary>
public sealed record EntitiesHierarchyQuery(Guid? ParentEntityId, IReadOnlyCollection<Type> EntityTypes);
