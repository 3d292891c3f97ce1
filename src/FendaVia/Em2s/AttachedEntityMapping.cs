namespace FendaVia.Em2s;

/// <summary>
/// Attaches an entity to another one. Both are referenced, so deleting either finds the mapping;
/// deleting the entity deletes the mapping and the attached entity.
/// </summary>
public class AttachedEntityMapping : EntityBase
{
    public EntityReference EntityReference
    {
        get => field ??= new EntityReference();
        set;
    }

    public EntityReference AttachedEntityReference
    {
        get => field ??= new EntityReference();
        set;
    }

    public Guid? AttachedEntityId => this.AttachedEntityReference.Id;
}
