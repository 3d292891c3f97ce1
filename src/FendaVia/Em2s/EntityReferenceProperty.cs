using System.Reflection;

namespace FendaVia.Em2s;

/// <summary>
/// One reference of an entity: the property holding it (a reference or a collection) and the
/// reference itself.
/// </summary>
public sealed record EntityReferenceProperty(PropertyInfo Property, IEntityReference Reference);
