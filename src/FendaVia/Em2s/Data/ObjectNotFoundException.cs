/*
 * Thrown when a looked-up entity or configuration version does not exist.
 */
namespace FendaVia.Em2s.Data;

public class ObjectNotFoundException : Exception
{
    public ObjectNotFoundException(string message)
        : base(message)
    {
    }
}
