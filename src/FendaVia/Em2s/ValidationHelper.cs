namespace FendaVia.Em2s;

/// <summary>
/// Argument checks; each returns the checked value so a call can be chained or discarded.
/// </summary>
public static class ValidationHelper
{
    public static T IsNotNull<T>(this T value, string? name = null)
    {
        if (value is null)
        {
            throw new ArgumentNullException(name);
        }

        return value;
    }

    public static string IsNotNullOrWhiteSpace(this string value, string? name = null)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException("The value cannot be null, empty or white space.", name);
        }

        return value;
    }

    /// <summary>
    /// An empty Guid is not a valid id.
    /// </summary>
    public static Guid IsValidId(this Guid id, string? name = null)
    {
        if (id == Guid.Empty)
        {
            throw new ArgumentException("The id cannot be empty.", name);
        }

        return id;
    }

    /// <summary>
    /// A missing id is accepted; a given one must be positive.
    /// </summary>
    public static int? IsValidId(this int? id, string? name = null)
    {
        if (id <= 0)
        {
            throw new ArgumentOutOfRangeException(name, id, "The id must be positive.");
        }

        return id;
    }
}
