namespace FendaVia.Em2s;

/// <summary>
/// Only <see cref="Id"/> is stored; the name, description, mnemonic and additional information are
/// filled from the referenced entity when a query asks for them.
/// </summary>
public class EntityReference : IEntityReference
{
    public Guid? Id { get; set; }

    public IEntityBase? Instance { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public string? Mnemonic { get; set; }

    public EntityReferenceAdditionalInformation? EntityReferenceAdditionalInformation { get; set; }
}
