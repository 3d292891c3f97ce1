namespace FendaVia.Em2s;

/// <summary>
/// An identified object of the model.
/// </summary>
public interface IObjectBase
{
    Guid Id { get; }
}
