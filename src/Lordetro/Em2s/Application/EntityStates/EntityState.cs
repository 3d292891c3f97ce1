namespace Lordetro.Em2s.Application.EntityStates;

/// <summary>
/// The value of one execution-persistable property of an entity.
/// </summary>
public record EntityState(string Property, object? Value);
