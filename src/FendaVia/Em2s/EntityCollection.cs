/*
 * Holds an entity's reference list, which reference enumeration expands entry by entry.
 */
namespace FendaVia.Em2s;

public class EntityCollection : IEntityCollection
{
    public IList<IEntityReference> EntityReferenceCollection { get; } = new List<IEntityReference>();
}
