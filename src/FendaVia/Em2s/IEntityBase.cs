namespace FendaVia.Em2s;

/// <summary>
/// A configuration entity: a named object placed in the hierarchy under its parent.
/// </summary>
public interface IEntityBase : IObjectBase
{
    string? Name { get; }

    string? Description { get; }

    string? Mnemonic { get; }

    EntityReference ParentReference { get; }

    Guid? ParentId { get; }
}
