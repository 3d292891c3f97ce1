namespace Lordetro.Em2s.Bus;

/// <summary>
/// Publishes events to the handlers registered for them inside the application.
/// </summary>
public interface IInternalEventBus
{
    /// <summary>
    /// Runs every <see cref="IInternalEventHandler{TEvent}"/> registered for the event, one after
    /// the other, and completes when all of them have.
    /// </summary>
    Task PublishAndWaitAsync<TEvent>(TEvent @event);
}
