namespace FendaVia.Em2s.Entities;

/// <summary>
/// A filter on a stored property, compared as text. For an entity reference the name is the
/// reference property (for example "SiteReference") and the value the referenced id.
/// </summary>
public sealed record ObjectPropertyCriteria(string Name, object? Value, ObjectPropertyOperatorCriteria Operator = ObjectPropertyOperatorCriteria.Equals, bool IsEntityReference = false);
