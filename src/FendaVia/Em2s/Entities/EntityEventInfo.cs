namespace FendaVia.Em2s.Entities;

/// <summary>
/// The entity an event is about.
/// </summary>
public sealed record EntityEventInfo(Guid Id, Type EntityType, string? Name)
{
    public EntityEventInfo(IEntityBase entity)
        : this(entity.Id, entity.GetType(), entity.Name)
    {
    }
}
