namespace FendaVia.Em2s.Entities;

/// <summary>
/// The entities of type <typeparamref name="T"/> and of its subtypes.
/// </summary>
public sealed record EntitiesByTypeQuery<T>
    where T : EntityBase;
