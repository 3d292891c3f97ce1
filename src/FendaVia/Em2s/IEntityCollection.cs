namespace FendaVia.Em2s;

/// <summary>
/// A collection of entity references held by an entity property.
/// </summary>
public interface IEntityCollection
{
    IList<IEntityReference> EntityReferenceCollection { get; }
}
