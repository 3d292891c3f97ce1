namespace Lordetro.Em2s.Bus;

/// <summary>
/// Handles an event published on the <see cref="IInternalEventBus"/>; register it as a service
/// under this interface.
/// </summary>
public interface IInternalEventHandler<in TEvent>
{
    Task HandleAsync(TEvent @event);
}
