namespace FendaVia.Em2s.Entities;

public enum ObjectPropertyOperatorCriteria
{
    /// <summary>
    /// The stored text equals the value (or the property is missing or null for a null value).
    /// </summary>
    Equals,

    /// <summary>
    /// The stored text contains the value, ignoring case.
    /// </summary>
    Contains,
}
