namespace Lordetro.Em2s.Application.EntityStates;

/// <summary>
/// A property to read, with the type its stored value is read back as.
/// </summary>
public record EntityProperty(string Name, Type Type);
