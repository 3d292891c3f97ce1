namespace FendaVia.Em2s.Data;

/// <summary>
/// Thrown when a database's version does not match the one its component requires.
/// </summary>
public class IncompatibleDatabaseVersionException : Exception
{
    public IncompatibleDatabaseVersionException(string message)
        : base(message)
    {
    }
}
