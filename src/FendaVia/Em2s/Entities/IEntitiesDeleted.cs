namespace FendaVia.Em2s.Entities;

/// <summary>
/// Published once a save has deleted entities.
/// </summary>
public interface IEntitiesDeleted
{
    IReadOnlyList<EntityEventInfo> Entities { get; }
}
