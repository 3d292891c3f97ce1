namespace FendaVia.Em2s.Data;

/// <summary>
/// The ids of the entities found for a bulk edition.
/// </summary>
public sealed record BulkEditionDescendentEntitiesResponse(IReadOnlyList<Guid> EntityIds);
