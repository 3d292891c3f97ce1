namespace FendaVia.Em2s.Entities;

/// <summary>
/// Selects entities. Types, properties, ids, reference and conflict filters combine with "and";
/// the Include flags ask for the names and details of the referenced entities to be filled.
/// </summary>
public class ObjectCriteria
{
    public List<Type> Types { get; } = [];

    public List<ObjectPropertyCriteria> Properties { get; } = [];

    public List<Guid> ObjectIds { get; } = [];

    /// <summary>
    /// Keeps the entities that reference this id.
    /// </summary>
    public Guid? ReferenceId { get; set; }

    public bool? Conflicted { get; set; }

    public ParentCriteria? ParentCriteria { get; set; }

    public bool IncludeEntityReferencesParentName { get; set; }

    public bool IncludeEntityReferencesName { get; set; }

    public bool IncludeEntityReferencesDescription { get; set; }

    public bool IncludeEntityReferencesMnemonic { get; set; }

    public bool IncludeEntityReferenceAdditionalInformation { get; set; }

    /// <summary>
    /// Keeps the children of the parent (the root entities for null), as an equality on the
    /// parent reference that replaces any earlier one.
    /// </summary>
    public ObjectCriteria WithParent(Guid? parentId)
    {
        this.ParentCriteria = new ParentCriteria(parentId);
        this.Properties.RemoveAll(property => property.Name == nameof(IEntityBase.ParentReference));
        this.Properties.Add(new ObjectPropertyCriteria(nameof(IEntityBase.ParentReference), parentId, ObjectPropertyOperatorCriteria.Equals, true));

        return this;
    }
}
