using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Base of every configuration entity. Each stored row of an entity is one document: the rows of
/// one entity share <see cref="Id"/> and differ in <see cref="DocumentId"/>, version bounds and user.
/// </summary>
public abstract class EntityBase : IEntityBase, IAttachableEntity
{
    private List<IAttachedProperty>? attachedProperties;

    public Guid Id { get; set; }

    /// <summary>
    /// The identity of the stored row.
    /// </summary>
    public Guid DocumentId { get; set; }

    /// <summary>
    /// The configuration version from which the row applies.
    /// </summary>
    public int StartVersionId { get; set; }

    /// <summary>
    /// Set on a closing row: the version in which the row it copies stops applying.
    /// </summary>
    public int? EndVersionId { get; set; }

    public string? UserId { get; set; }

    /// <summary>
    /// The ids the entity references, stored so that referencing rows can be found.
    /// </summary>
    public Guid[] ReferencesIds { get; set; } = [];

    public bool Conflicted { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public string? Mnemonic { get; set; }

    public EntityReference ParentReference
    {
        get => field ??= new EntityReference();
        set;
    }

    public Guid? ParentId => this.ParentReference.Id;

    /// <summary>
    /// The parent entity; setting it points <see cref="ParentReference"/> at it.
    /// </summary>
    public IEntityBase? Parent
    {
        get => this.ParentReference.Instance;
        set
        {
            this.ParentReference.Instance = value;
            this.ParentReference.Id = value?.Id;
        }
    }

    /// <summary>
    /// The services the entity hooks use.
    /// </summary>
    public IServiceProvider? ServiceProvider { get; private set; }

    ICollection<IAttachedProperty> IAttachableEntity.AttachedProperties => this.attachedProperties ??= [];

    public void SetServiceProvider(IServiceProvider serviceProvider)
    {
        this.ServiceProvider = serviceProvider;
    }

    /// <summary>
    /// Gives a new entity its id. Not public: Marten's aggregate source generator would take a
    /// public Create method for an event-sourcing factory.
    /// </summary>
    protected internal virtual void Create(EntityCreationContext context)
    {
        this.Id = Guid.NewGuid();
    }

    /// <summary>
    /// Runs before the entity is written.
    /// </summary>
    public virtual void Save(EntitySavingContext context)
    {
    }

    /// <summary>
    /// Runs after the entity was written.
    /// </summary>
    public virtual void OnSaved(EntitySavedContext context)
    {
    }

    /// <summary>
    /// Runs before the deletion (or the closing of the entity in a version) is written.
    /// </summary>
    public virtual void Delete(EntityDeletionContext context)
    {
    }
}
