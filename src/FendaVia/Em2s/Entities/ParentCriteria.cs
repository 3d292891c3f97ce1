namespace FendaVia.Em2s.Entities;

/// <summary>
/// The parent whose children are selected; null selects the root entities.
/// </summary>
public sealed record ParentCriteria(Guid? ParentId);
