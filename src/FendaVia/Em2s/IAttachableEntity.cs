namespace FendaVia.Em2s;

/// <summary>
/// An entity that carries attached properties, saved together with it.
/// </summary>
public interface IAttachableEntity
{
    ICollection<IAttachedProperty> AttachedProperties { get; }
}
