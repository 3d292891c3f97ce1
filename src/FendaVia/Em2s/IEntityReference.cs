namespace FendaVia.Em2s;

/// <summary>
/// A reference to an entity by its id; <see cref="Instance"/> holds the entity once resolved.
/// </summary>
public interface IEntityReference
{
    Guid? Id { get; set; }

    IEntityBase? Instance { get; set; }
}
