namespace FendaVia.Em2s.Entities;

/// <summary>
/// The entity of type <typeparamref name="T"/> with this id.
/// </summary>
public sealed record EntityByIdQuery<T>(Guid Id)
    where T : EntityBase;
