namespace FendaVia.Em2s;

/// <summary>
/// What a reference tells about its entity besides the name: its type and its parent.
/// </summary>
public sealed record EntityReferenceAdditionalInformation(string EntityType, Guid? ParentId)
{
    public static EntityReferenceAdditionalInformation BuildAdditionalInformation(IEntityBase entity)
    {
        return new EntityReferenceAdditionalInformation(entity.GetType().Name, entity.ParentId);
    }
}
