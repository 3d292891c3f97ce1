namespace FendaVia.Em2s.Entities;

/// <summary>
/// Published once a save has created entities.
/// </summary>
public interface IEntitiesCreated
{
    IReadOnlyList<EntityEventInfo> Entities { get; }
}
