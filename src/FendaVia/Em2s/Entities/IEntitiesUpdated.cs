namespace FendaVia.Em2s.Entities;

/// <summary>
/// Published once a save has updated entities.
/// </summary>
public interface IEntitiesUpdated
{
    IReadOnlyList<EntityEventInfo> Entities { get; }
}
